using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Expressions the user types, each evaluated in the halted target; an expression that does
    /// not evaluate shows the evaluator's error as its value. The members of a struct or array
    /// follow it in read-only rows.
    /// </summary>
    public class CyWatchView : CyDebugView
    {
        private const int EXPRESSION = 0;
        private const int VALUE = 1;

        private readonly CyStsMsgMgr m_msgMgr;
        private readonly int m_index;
        private readonly DataGridView m_grid;

        public CyWatchView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr, int index)
            : base(backendWrapper)
        {
            m_msgMgr = msgMgr;
            m_index = index;

            m_grid = new DataGridView();
            m_grid.Dock = DockStyle.Fill;
            m_grid.RowHeadersVisible = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("expression", "Expression");
            m_grid.Columns.Add("value", "Value");
            m_grid.Columns[VALUE].ReadOnly = true;
            m_grid.CellEndEdit += delegate(object sender, DataGridViewCellEventArgs e)
            {
                if (e.ColumnIndex == EXPRESSION)
                {
                    // The grid stores a typed value only after this event, so the row is
                    // evaluated once it has.
                    DataGridViewRow row = m_grid.Rows[e.RowIndex];
                    BeginInvoke(new MethodInvoker(delegate { Evaluate(row); }));
                }
            };
            Controls.Add(m_grid);
        }

        /// <summary>
        /// The rows: expression and value.
        /// </summary>
        internal DataGridView Grid
        {
            get { return m_grid; }
        }

        /// <summary>
        /// Adds the expression as a new row and evaluates it.
        /// </summary>
        public void AddWatch(string watch)
        {
            int index = m_grid.Rows.Add();
            m_grid.Rows[index].Cells[EXPRESSION].Value = watch;
            Evaluate(m_grid.Rows[index]);
        }

        protected override void RefreshView(bool halted)
        {
            foreach (DataGridViewRow row in m_grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList())
            {
                if (row.Tag == null)
                {
                    Evaluate(row);
                }
                else if (((DataGridViewRow)row.Tag).DataGridView == null)
                {
                    // The members of a row the user deleted.
                    m_grid.Rows.Remove(row);
                }
            }
        }

        private void Evaluate(DataGridViewRow row)
        {
            foreach (DataGridViewRow child in m_grid.Rows.Cast<DataGridViewRow>().Where(r => r.Tag == row).ToList())
            {
                m_grid.Rows.Remove(child);
            }
            string expression = row.Cells[EXPRESSION].Value as string;
            row.Cells[VALUE].Value = null;
            if (string.IsNullOrEmpty(expression) || !IsHalted)
            {
                return;
            }
            CyErr err = m_backendWrapper.EvaluateExpression<DataGridViewRow>(expression.Trim(), EvaluateDone, row);
            if (err.IsNotOk)
            {
                row.Cells[VALUE].Value = err.Message;
            }
        }

        private void EvaluateDone(CyCompletedCommandStatus<CyReturnedData, DataGridViewRow> st)
        {
            st.Tag.Cells[VALUE].Value = st.Error.IsOk ? st.Data.Data : st.Error.Message;
            CyVariableValue variable;
            if (st.Error.IsOk && m_backendWrapper.GetVariable(st.Data.Expression, -1, out variable).IsOk)
            {
                st.Tag.Cells[VALUE].Value = Format(variable.Value, variable.Type);
                int index = st.Tag.Index;
                foreach (string[] member in ChildRows(variable, "    "))
                {
                    m_grid.Rows.Insert(++index, member[0], member[1]);
                    m_grid.Rows[index].Tag = st.Tag;
                    m_grid.Rows[index].ReadOnly = true;
                }
            }
        }
    }
}
