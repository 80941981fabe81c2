using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A name of the design, handed out once per text by the CyNameMgr; reads as its text.
    /// </summary>
    public class CyName
    {
        private readonly string m_value;

        public CyName(string value)
        {
            m_value = value;
        }

        public CyName(CyName other)
            : this(other.m_value)
        {
        }

        public string Value
        {
            get { return m_value; }
        }

        private CyNameNode m_nameNode;

        /// <summary>
        /// The node that stands for this name in a parsed netlist.
        /// </summary>
        public CyNameNode NameNode
        {
            get { return m_nameNode ?? (m_nameNode = new CyNameNode(this)); }
        }

        public static implicit operator string(CyName name)
        {
            return name == null ? null : name.m_value;
        }

        public override string ToString()
        {
            return m_value;
        }
    }
}
