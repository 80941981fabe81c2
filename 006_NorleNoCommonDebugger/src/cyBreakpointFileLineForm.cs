/*
 * Lets the user enter a source file and a line number and passes them to the backend wrapper as a
 * file/line breakpoint. The one-argument constructor sets up an empty dialog for a new breakpoint.
 * The two-argument constructor also keeps an existing breakpoint, fills the fields from it, and
 * carries its other settings over when the user confirms. The OK handler checks the line and the
 * path, builds the backend info record, and closes with DialogResult.OK only when the backend
 * accepts it. Any failure reports a message and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointFileLineForm : CyDialog
    {
        public CyBreakpointFileLineForm(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            // This must run before ExternalizeStrings and the icon code, because both use controls
            // and form properties created here.
            InitializeComponent();

            // Replaces the bracketed placeholder texts set in the designer with localized strings.
            ExternalizeStrings();

            AddHelp("Debugger/File_Line_Breakpoint.htm");

            // The form icon is the breakpoint-file tile, cut from the image strip and turned into
            // an icon through its bitmap's icon handle.
            ImageList list = new ImageList();
            list.Images.AddStrip(GarneZaImage.BreakpointFile.ImageList);
            Image image = list.Images[GarneZaImage.BreakpointFile.Index];

            Icon newIcon = Icon.FromHandle(((Bitmap)image).GetHicon());
            Icon = newIcon;
            CyPInvoke.DestroyIcon(newIcon.Handle);
        }

        /// <summary>
        /// Chains to the other constructor first, so the text boxes exist before this constructor
        /// fills them from the breakpoint.
        /// </summary>
        public CyBreakpointFileLineForm(CyFileLineBreakpoint bpt, CyBackendWrapper backendWrapper)
            :this(backendWrapper)
        {
            m_bpt = bpt;

            m_txtFile.Text = bpt.Filename;
            m_txtLine.Text = bpt.Line.ToString();
        }

        private void ExternalizeStrings()
        {
            Text = cydebugmsg.breakpoint_file_title;

            m_lblDesc.Text = cydebugmsg.breakpoint_file_desc;
            m_lblFile.Text = cydebugmsg.breakpoint_file_file;
            m_lblLine.Text = cydebugmsg.breakpoint_file_line;

            m_btnCancel.Text = cydebugviewmsg.generic_menu_cancel;
            m_btnOk.Text = cydebugviewmsg.generic_menu_ok;
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            int line;
            if (Int32.TryParse(m_txtLine.Text, out line) == false ||
                line < 1)
            {
                dbg.BreakpointCreationError(CyApp.CurrentMsgMgr, cydebugmsg.breakpoint_file_invalid_line);                
                return;
            }

            if (!CyPathUtil.IsCanonical(m_txtFile.Text))
            {
                dbg.BreakpointCreationError(CyApp.CurrentMsgMgr, cydebugmsg.breakpoint_file_invalid_file);   
                return;
            }

            JalneMex.CyAutoDbgFileBrkPtInfo info = null;
            // When editing, the breakpoint keeps its hardware, temporary, hit count, condition and
            // enabled settings. A new breakpoint starts as hardware, not temporary, with hit count
            // 0, no condition, and enabled.
            if (m_bpt != null)
            {
                info = new JalneMex.CyAutoDbgFileBrkPtInfo(m_txtFile.Text,
                    (uint)line,
                    m_bpt.Hardware,
                    m_bpt.Temporary,
                    m_bpt.HitCount,
                    m_bpt.Condition,
                    m_bpt.Enabled);
            }
            else
            {
                info = new JalneMex.CyAutoDbgFileBrkPtInfo(m_txtFile.Text,
                    (uint)line,
                    true,
                    false,
                    0,
                    String.Empty,
                    true);
            }

            CyFileLineBreakpoint lineBkpt;
            // m_bpt is passed along with the new info; it is null when creating. Backend errors go
            // to the plugin's debug message manager, while the checks above report through
            // CyApp.CurrentMsgMgr.
            CyErr err = m_backendWrapper.AddFileLineBreakpoint(info, m_bpt, out lineBkpt);
            if (err.IsNotOK)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                return;
            }

            // Setting DialogResult before Close lets a ShowDialog caller see OK. The cancel path
            // gets DialogResult.Cancel from the button set up in the designer.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void m_txtLine_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Swallows every printable ASCII character except digits, because ' '..'/' and
            // ':'..'~' cover everything but '0'..'9'. Control keys such as Backspace sit below ' '
            // and still pass, so normal editing works.
            if ( (e.KeyChar >= ' ' && e.KeyChar <= '/') ||
                 (e.KeyChar >= ':' && e.KeyChar <= '~'))
            {
                e.Handled = true;
            }
        }

        #region member data

        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// Null when the dialog creates a new breakpoint, and the edited breakpoint otherwise.
        /// </summary>
        private CyFileLineBreakpoint m_bpt;

        #endregion
    }
}
