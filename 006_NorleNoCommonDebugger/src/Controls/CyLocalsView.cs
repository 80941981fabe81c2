using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The locals of the frame the target halted in: name, value and type, the members of a
    /// struct or array in indented rows below it.
    /// </summary>
    public class CyLocalsView : CyDebugView
    {
        private readonly CyStsMsgMgr m_msgMgr;
        private readonly ListView m_list;

        public CyLocalsView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr)
            : base(backendWrapper)
        {
            m_msgMgr = msgMgr;
            m_list = CreateList(this, "Name", "Value", "Type");
        }

        /// <summary>
        /// The rows shown: name, value and type of each local.
        /// </summary>
        internal ListView List
        {
            get { return m_list; }
        }

        protected override void RefreshView(bool halted)
        {
            m_list.Items.Clear();
            if (halted)
            {
                m_backendWrapper.GetLocals<object>(0, delegate(CyCompletedCommandStatus<IList<CyVariableValue>, object> st)
                {
                    if (st.Error.IsOk)
                    {
                        foreach (CyVariableValue var in st.Data)
                        {
                            m_list.Items.Add(new ListViewItem(new string[] { var.Name, Format(var.Value, var.Type), var.Type }));
                            foreach (string[] row in ChildRows(var, "    "))
                            {
                                m_list.Items.Add(new ListViewItem(row));
                            }
                        }
                    }
                }, null);
            }
        }

        /// <summary>
        /// A details list filling the view, with the given column headers.
        /// </summary>
        internal static ListView CreateList(Control parent, params string[] columns)
        {
            ListView list = new ListView();
            list.View = View.Details;
            list.FullRowSelect = true;
            list.HideSelection = false;
            list.Dock = DockStyle.Fill;
            foreach (string column in columns)
            {
                list.Columns.Add(column, 150);
            }
            parent.Controls.Add(list);
            return list;
        }
    }
}
