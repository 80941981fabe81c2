using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A project of the workspace: its file, its items, its toolchain and the custom data other
    /// plug-ins keep with it (breakpoints, watched variables), which Save writes into the
    /// project file.
    /// </summary>
    public abstract class CyPrjMgmtProject : ICyProjectMarker
    {
        protected readonly Dictionary<Guid, IXmlSerializable> m_customData = new Dictionary<Guid, IXmlSerializable>();
        private readonly List<CyPrjMgmtItem> m_items = new List<CyPrjMgmtItem>();
        private readonly CyPrjMgmtDWRMgr m_dwrMgr = new CyPrjMgmtDWRMgr();

        protected CyPrjMgmtProject(CyPrjMgmtWrkspc workspace, string virtualName)
        {
            Workspace = workspace;
            VirtualName = virtualName;
            DataReporterProjectID = Guid.NewGuid();
        }

        public CyPrjMgmtWrkspc Workspace { get; private set; }

        /// <summary>
        /// The project file's full path.
        /// </summary>
        public string VirtualName { get; private set; }

        /// <summary>
        /// The folder of the project file; relative paths of the project resolve against it.
        /// </summary>
        public string VirtualDirectoryName
        {
            get { return Path.GetDirectoryName(VirtualName); }
        }

        public List<CyPrjMgmtItem> Items
        {
            get { return m_items; }
        }

        public Guid DataReporterProjectID { get; private set; }

        public CyPrjMgmtDWRMgr DWRMgr
        {
            get { return m_dwrMgr; }
        }

        public CyToolchainContext CurrentToolchainContext { get; protected set; }

        public abstract ICyToolChain GetCurrentToolchain();

        /// <summary>
        /// The data kept under the ID, or null.
        /// </summary>
        public IXmlSerializable GetCustomData(Guid id)
        {
            IXmlSerializable data;
            return m_customData.TryGetValue(id, out data) ? data : null;
        }

        /// <summary>
        /// Keeps the data under the ID; Save writes it into the project file.
        /// </summary>
        public void RegisterCustomData(Guid id, IXmlSerializable data)
        {
            m_customData[id] = data;
        }

        /// <summary>
        /// The folders the project's sources include from: the project folder, then each folder
        /// that holds an item.
        /// </summary>
        public List<string> GetIncludePath(CyBuildContext context, ref CyErr err)
        {
            List<string> includes = new List<string>();
            includes.Add(VirtualDirectoryName);
            foreach (CyPrjMgmtItem item in m_items)
            {
                if (!includes.Exists(i => string.Equals(i, item.VirtualDirectoryName, StringComparison.OrdinalIgnoreCase)))
                {
                    includes.Add(item.VirtualDirectoryName);
                }
            }
            return includes;
        }

        /// <summary>
        /// Writes the project file with the current custom data.
        /// </summary>
        public abstract CyErr Save();
    }
}
