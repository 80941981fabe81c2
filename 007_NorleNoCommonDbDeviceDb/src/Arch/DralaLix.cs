/*
 * Base for a design that keeps its database and a running signal id. It reads the name manager
 * through the database and creates its component definition manager on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A design: its database, component definitions and the chip it is placed on.
    /// </summary>
    public abstract class DralaLix
    {
        private readonly CyDB m_db;
        /// <summary>
        /// Next signal id, seeded from the constructor's starting value.
        /// </summary>
        private int m_nextSigId;
        private CyCompDefMgr m_compDefMgr;

        protected DralaLix(CyDB db, int startingSigId)
        {
            m_db = db;
            m_nextSigId = startingSigId;
        }

        protected DralaLix(CyArchiver ar)
        {
        }

        public CyDB DB
        {
            get { return m_db; }
        }

        public CyNameMgr NameMgr
        {
            // Read through the database on each call rather than stored here.
            get { return m_db.NameMgr; }
        }

        public CyCompDefMgr CompDefMgr
        {
            // Created on first read with this design as its owner; every later read returns that
            // same manager.
            get { return m_compDefMgr ?? (m_compDefMgr = new CyCompDefMgr(this)); }
        }

        public abstract CyChip Chip { get; }
    }
}
