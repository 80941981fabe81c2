using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// What the breakpoint dialogs share: the one-field layout with OK and Cancel, and putting a
    /// new or edited breakpoint in place of the old one.
    /// </summary>
    internal static class CyBreakpointDialogs
    {
        /// <summary>
        /// Lays out a labelled field over OK and Cancel, and returns the OK button.
        /// </summary>
        internal static Button LayOutField(CyDialog form, string title, string label, Control field)
        {
            form.Text = title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.ClientSize = new Size(300, 80);
            form.Controls.Add(new Label { Text = label, Location = new Point(10, 13), AutoSize = true });
            field.SetBounds(90, 10, 200, 20);
            Button ok = new Button { Text = cydebugviewmsg.generic_menu_ok, Location = new Point(134, 45) };
            Button cancel = new Button { Text = cydebugviewmsg.generic_menu_cancel, Location = new Point(215, 45), DialogResult = DialogResult.Cancel };
            form.Controls.AddRange(new Control[] { field, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return ok;
        }

        /// <summary>
        /// Adds bpt in place of old (null for a new one); when the add is refused, old is put back.
        /// </summary>
        internal static CyErr ReplaceBreakpoint(CyBackendWrapper backendWrapper, CyBreakpoint old, CyBreakpoint bpt)
        {
            CyErr err = old == null ? CyErr.Ok : backendWrapper.RemoveBreakpoint(old);
            if (err.IsOk)
            {
                err = backendWrapper.AddBreakpoint(bpt, old == null);
                if (err.IsNotOk && old != null)
                {
                    backendWrapper.AddBreakpoint(old, false);
                }
            }
            return err;
        }

        /// <summary>
        /// Puts bpt in place of old and closes the form with OK, or reports why the breakpoint was
        /// refused and leaves the form open.
        /// </summary>
        internal static void Commit(CyDialog form, CyBackendWrapper backendWrapper, CyBreakpoint old, CyBreakpoint bpt)
        {
            CyErr err = ReplaceBreakpoint(backendWrapper, old, bpt);
            if (err.IsNotOK)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                return;
            }
            form.DialogResult = DialogResult.OK;
            form.Close();
        }
    }
}
