using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// The design database: names, options and the control file of the design.
    /// </summary>
    public class CyDB
    {
        private readonly CyNameMgr m_nameMgr = new CyNameMgr();

        public CyDB(CyDBOptions options, CyControlFile controlFile)
        {
            Options = options;
            ControlFile = controlFile;
        }

        public CyNameMgr NameMgr
        {
            get { return m_nameMgr; }
        }

        public CyDBOptions Options { get; private set; }

        public CyControlFile ControlFile { get; private set; }
    }

    public class CyDBOptions
    {
        /// <summary>
        /// From 3 up, overridden attribute values are reported.
        /// </summary>
        public int VerboseLevel { get; set; }
    }
}
