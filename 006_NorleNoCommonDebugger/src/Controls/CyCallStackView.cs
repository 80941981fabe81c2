using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The frames of the halted target, innermost first; a double-click shows the frame's source
    /// line.
    /// </summary>
    public class CyCallStackView : CyDebugView
    {
        private readonly ListView m_list;

        public CyCallStackView(CyBackendWrapper backendWrapper)
            : base(backendWrapper)
        {
            m_list = CyLocalsView.CreateList(this, "Function", "Location", "Address");
            m_list.MouseDoubleClick += delegate
            {
                if (m_list.SelectedItems.Count > 0)
                {
                    ShowFrame((CyCallStack)m_list.SelectedItems[0].Tag);
                }
            };
        }

        /// <summary>
        /// The rows: one a frame, the frame in the Tag.
        /// </summary>
        internal ListView List
        {
            get { return m_list; }
        }

        /// <summary>
        /// Opens the frame's source file at its line, which a caller's frame marks in its colours;
        /// a frame without source shows nothing.
        /// </summary>
        internal void ShowFrame(CyCallStack frame)
        {
            if (frame.FileName != string.Empty)
            {
                CyDocumentManager docMgr = NorleNoFramework.MainFramework.DocumentManager;
                CyCurrentLineIndicator.ShowLine(docMgr, frame.FileName, frame.LineNumber);
                CyErr err;
                ICyMarginIndicatorDocument doc = frame.Level > 0 ? docMgr.OpenFile(frame.FileName, out err) as ICyMarginIndicatorDocument : null;
                CyCurrentLineIndicator.SetFrame(doc, frame.FileName, frame.LineNumber);
            }
        }

        protected override void RefreshView(bool halted)
        {
            m_list.Items.Clear();
            if (!halted)
            {
                return;
            }
            foreach (CyCallStack frame in m_backendWrapper.Stack)
            {
                string location = frame.FileName == string.Empty ? string.Empty
                    : String.Format("{0}:{1}", System.IO.Path.GetFileName(frame.FileName), frame.LineNumber);
                ListViewItem item = new ListViewItem(new string[] { frame.FunctionName, location, String.Format("0x{0:X8}", frame.Address) });
                item.Tag = frame;
                m_list.Items.Add(item);
            }
        }
    }
}
