/*
 * Shows a hover popup with the value of one variable, evaluated once in the constructor through
 * the backend wrapper. The label reads "name = value" when the evaluation succeeds and shows the
 * error message otherwise. A double-click adds the variable to a watch through the interface
 * manager.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// The popup that shows a variable's value beside an editor's text while the target is
    /// halted: "name = value", or the evaluator's error. A double-click adds the variable to the
    /// first watch window.
    /// </summary>
    public class CyDebugIntelliPromptDisplay : UserControl, ICyIntelliPromptControl
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly string m_variable;
        private readonly CyInterfaceMgr m_interfaceMgr;
        private readonly CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// Shared with other users of the backend; the evaluation request is issued while holding
        /// it.
        /// </summary>
        private readonly object m_backendLock;
        private readonly Label m_text;

        public CyDebugIntelliPromptDisplay(CyBackendWrapper backendWrapper, string variable, CyInterfaceMgr interfaceMgr, CyStsMsgMgr msgMgr, object backendLock)
        {
            m_backendWrapper = backendWrapper;
            m_variable = variable;
            m_interfaceMgr = interfaceMgr;
            m_msgMgr = msgMgr;
            m_backendLock = backendLock;

            m_text = new Label();
            m_text.AutoSize = true;
            m_text.BorderStyle = BorderStyle.FixedSingle;
            m_text.BackColor = SystemColors.Info;
            m_text.ForeColor = SystemColors.InfoText;
            m_text.DoubleClick += delegate { m_interfaceMgr.AddWatch(m_variable); };
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(m_text);
            Evaluate();
        }

        /// <summary>
        /// The text shown.
        /// </summary>
        internal string DisplayText
        {
            get { return m_text.Text; }
        }

        public bool IsEditing
        {
            // Always false, because the popup only displays and never accepts input.
            get { return false; }
        }

        public void Clear()
        {
            m_text.Text = string.Empty;
        }

        private void Evaluate()
        {
            lock (m_backendLock)
            {
                // The callback sets the label from the result; st.Data.Data supplies the value
                // after the equals sign.
                CyErr err = m_backendWrapper.EvaluateExpression<object>(m_variable, delegate(CyCompletedCommandStatus<CyReturnedData, object> st)
                {
                    m_text.Text = st.Error.IsOk ? String.Format("{0} = {1}", m_variable, st.Data.Data) : st.Error.Message;
                }, null);
                // A request the wrapper refuses outright is reported by the returned CyErr instead
                // of the callback, and its message replaces the label text.
                if (err.IsNotOk)
                {
                    m_text.Text = err.Message;
                }
            }
        }
    }
}
