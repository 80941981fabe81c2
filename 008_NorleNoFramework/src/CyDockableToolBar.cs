using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// A toolbar of the framework. It registers itself with the framework; its default place is
    /// the given row, in the order the toolbars were created.
    /// </summary>
    public class CyDockableToolBar : DockableToolBar
    {
        private static int m_count;

        public CyDockableToolBar(NorleNoFramework framework, CyUniqueID id, int row)
            : base(id.Id, id.Id.Substring(id.Id.LastIndexOf('.') + 1))
        {
            DefaultRow = row;
            DefaultColumn = m_count++;
            Modes = new List<string>();
            framework.ToolBars.Add(this);
        }

        public CyDockableToolBar(NorleNoFramework framework, CyUniqueID id)
            : this(framework, id, 1)
        {
        }

        public int DefaultRow { get; private set; }
        public int DefaultColumn { get; private set; }

        /// <summary>
        /// The modes in which the toolbar is shown.
        /// </summary>
        public List<string> Modes { get; private set; }
        public bool AutoShowForMode { get; set; }
        public bool ResetCommandLinksOnLoad { get; set; }

        /// <summary>
        /// Puts the toolbar back at its default row and column with its default links.
        /// </summary>
        public void ResetLayout()
        {
            DockedRow = DefaultRow;
            DockedColumn = DefaultColumn;
            Reset();
        }

        internal static void pvt_resetCount()
        {
            m_count = 0;
        }
    }
}
