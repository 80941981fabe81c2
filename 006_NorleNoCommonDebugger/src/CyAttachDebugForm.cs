/*
 * Dialog that lists the debug targets reachable through the hardware manager's channels and lets
 * the user pick one, along with a debug file and a halt option. The chosen target is applied when
 * OK is pressed. The list is built when the form is first shown and again on Refresh. Channels are
 * acquired, their devices enumerated, and supported, non-simulated targets that pass the device
 * filter become rows whose Tag holds the target. SelectedTarget reads and writes the table
 * selection through those Tags, and the selection decides whether OK is enabled; closing the form
 * releases channels again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
    public class CyAttachDebugForm : CyDialog
    {
        /// <summary>
        /// Filter string handed unchanged to the open-file dialog; it stays empty until
        /// ValidExtensions is set.
        /// </summary>
        private string m_validExtensions = String.Empty;
        private CyDebugHardwareMgr m_hwMgr;
        private CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// Built in code rather than in InitializeComponent; each row's Tag is the target that row
        /// lists.
        /// </summary>
        private CyTableView<CyTableViewRowSelector> m_tblTargets;

        public CyAttachDebugForm(CyDebugHardwareMgr hwMgr, CyStsMsgMgr msgMgr)
        {
            InitializeComponent();
            AddHelp(@"Debugger/Attach_to_Target.htm");
            // CreateTableView adds the table to m_pnlTargets, so it must run after
            // InitializeComponent has created that panel.
            CreateTableView();
            CreateControl();

            m_hwMgr = hwMgr;
            m_msgMgr = msgMgr;
            ImageList imgList = new ImageList();
            imgList.Images.AddStrip(GarneZaImage.AttachDebugTarget.ImageList);
            Image img = imgList.Images[GarneZaImage.AttachDebugTarget.Index];
            System.Drawing.Icon ico = System.Drawing.Icon.FromHandle(((System.Drawing.Bitmap)img).GetHicon());
            // This assignment runs after the one in CreateTableView, so the window ends up with
            // the attach image, not the debug target image.
            Icon = ico;
            CyPInvoke.DestroyIcon(ico.Handle);

            // Keeps OK enabled only while a row is selected; Dispose removes this handler again.
            m_tblTargets.Selection.SelectionChanged += Selection_SelectionChanged;
        }

        public bool AllowChangeDebugFile
        {
            get
            {
                // Reports only the text box state; the setter also toggles Browse so the two stay
                // in step.
                return !m_txtDebug.ReadOnly;
            }
            set
            {
                m_txtDebug.ReadOnly = !value;
                m_btnBrowse.Enabled = value;
            }
        }

        public string DebugFile
        {
            get
            {
                return m_txtDebug.Text;
            }
            set
            {
                m_txtDebug.Text = value;
            }
        }

        public bool HaltExecution
        {
            get
            {
                return m_chkHalt.Checked;
            }
            set
            {
                m_chkHalt.Checked = value;
            }
        }

        public string ValidExtensions
        {
            set
            {
                m_validExtensions = value;
            }
        }

        public ICySupportedTarget SelectedTarget
        {
            get
            {
                // Returns null when no row is selected, which callers must expect.
                CyTableViewRow r = m_tblTargets.Selection.SelectedItem;
                if (r is null)
                {
                    return null;
                }

                // The cast holds because UpdateTargetList passes only ICySupportedTarget instances
                // to AddRow.
                return (ICySupportedTarget)r.Tag;
            }

            set
            {
                CyTableViewRow selectedRow = null;

                // Find the item to be selected
                foreach (CyTableViewRow r in m_tblTargets.Rows)
                {
                    // Matches by reference, so a target object with no row leaves selectedRow null
                    // and the assignment below clears the selection.
                    if (r.Tag == (object)value)
                    {
                        selectedRow = r;
                        break;
                    }
                }

                // Select the item
                m_tblTargets.Selection.SelectedItem = selectedRow;
            }
        }

        /// <summary>
        /// Appends one row showing name and the image at imageIndex, keeping the target in Tag.
        /// Targets that are not ICyUsableTarget, or whose CanUse is false, are drawn in gray text.
        /// </summary>
        private CyTableViewRow AddRow(string name, int imageIndex, IBrinoVexTarget tag)
        {
            CyTableViewRow r = new CyTableViewRow
            {
                ImageIndex = imageIndex,
                Tag =  tag
            };

            r.Cells.Add(new CyTableViewTextCell(false) { Text = name, Readonly = true });

            if (!(tag is ICyUsableTarget) || !((ICyUsableTarget)tag).CanUse)
            {
                r.DefaultCellStyle = new CyTableViewStyle()
                {
                    ForeColor = System.Drawing.SystemColors.GrayText
                };
            }

            m_tblTargets.Rows.Add(r);
            return r;
        }

        /// <summary>
        /// Rebuilds all rows. The current selection is read before Rows.Clear, because the getter
        /// looks it up among the rows. Afterwards the selection is restored by matching channel
        /// reference and display name rather than target object, so a matching target from the new
        /// pass is reselected.
        /// </summary>
        private void UpdateTargetList()
        {
            // list of port information
            List<ICySupportedTarget> infoList = new List<ICySupportedTarget>();
            ICySupportedTarget selectedTarget = SelectedTarget;

            // Layout and bounds updates stay suspended while rows change and are resumed together
            // at the end.
            m_tblTargets.SuspendLayout();
            m_tblTargets.SuspendBoundsUpdates();
            m_tblTargets.Rows.Clear();

            Cursor = Cursors.WaitCursor;

            // Release all channels
            BrinoVexUtils.UnAcquireChannels(null);

            bool dummy;
            // Only channels whose AcquireChannel succeeds are enumerated; the others are skipped
            // without a message.
            foreach (ICyChannelMgr mgr in m_hwMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in mgr.Channels)
                {
                    if (channel.AcquireChannel().IsOk)
                    {
                        channel.ApplyAllProperties();
                        // The out value from EnumerateDevices is not used.
                        channel.EnumerateDevices(true, out dummy);

                        foreach (IBrinoVexTarget target in channel.Targets)
                        {
                            // Simulation channels and targets that are not ICySupportedTarget
                            // never reach the list.
                            if (target.Channel.ChannelMgr.IsSimulation || !(target is ICySupportedTarget))
                            {
                                continue;
                            }

                            // The device filter applies only with a project open and a device
                            // selected; otherwise every supported target is listed. Only compatible
                            // or exact matches pass.
                            if (GarneZaPlugin.GetAppPlugin().ProjectData != null)
                            {
                                if (m_hwMgr.SelectedDevice != null)
                                {
                                    if (m_hwMgr.IdMatch(m_hwMgr.SelectedDevice, target) != NorleNo.Common.Db.DeviceDb.Catalog.CyIdMatchType.CompatibleMatch &&
                                        m_hwMgr.IdMatch(m_hwMgr.SelectedDevice, target) != NorleNo.Common.Db.DeviceDb.Catalog.CyIdMatchType.ExactMatch)
                                    {
                                        continue;
                                    }
                                }
                            }
                            infoList.Add((ICySupportedTarget)target);
                        }
                    }
                }
            }

            // Rows are added in manager, channel, target order, the same order the loops above
            // visit them.
            foreach (ICySupportedTarget target in infoList)
            {
                AddRow(target.Channel.Name + " > " + target.DisplayName, 0, target);
                if (selectedTarget != null &&
                    target.Channel == selectedTarget.Channel &&
                    target.DisplayName == selectedTarget.DisplayName)
                {
                    // The setter finds the row just added, because value is the very object stored
                    // in its Tag.
                    SelectedTarget = target;
                }
            }

            // no selection to start with--pick the first one
            if (m_tblTargets.Selection.SelectedItem is null && m_tblTargets.Rows.Count > 0)
            {
                m_tblTargets.Selection.SelectedItem = m_tblTargets.Rows[0];
            }

            m_tblTargets.ResumeBoundsUpdates();
            m_tblTargets.ResumeLayout();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Creates the single-column, headerless target table inside m_pnlTargets and registers the
        /// debug target image as image 0, the index UpdateTargetList passes to AddRow.
        /// </summary>
        private void CreateTableView()
        {
            m_tblTargets = new CyTableView<CyTableViewRowSelector>();
            m_tblTargets.Dock = DockStyle.Fill;
            m_tblTargets.Name = "m_tblTargets";
            m_tblTargets.TabIndex = 25;

            // Columns
            CyTableViewColumn c1 = new CyTableViewColumn();
            c1.SizeMode = CyTableViewSizeMode.Fill;
            m_tblTargets.Columns.Add(c1);

            // Table view options
            m_tblTargets.ColumnHeadersVisible = false;
            m_tblTargets.RowHeadersVisible = false;
            m_tblTargets.BackColor = System.Drawing.SystemColors.Window;
            m_tblTargets.ShowRootLine = false;
            m_tblTargets.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            m_tblTargets.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;

            m_pnlTargets.Controls.Add(m_tblTargets);

            // Images
            ImageList imgList = new ImageList();
            imgList.ColorDepth = ColorDepth.Depth32Bit;
            imgList.Images.AddStrip(BrinoVexImage.DebugTarget.ImageList);

            m_tblTargets.Images.AddImage(imgList.Images[BrinoVexImage.DebugTarget.Index]);

            Image img = imgList.Images[BrinoVexImage.DebugTarget.Index];
            System.Drawing.Icon ico = System.Drawing.Icon.FromHandle(((System.Drawing.Bitmap)img).GetHicon());
            Icon = ico;
            CyPInvoke.DestroyIcon(ico.Handle);
        }

        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            m_btnOk.Enabled = (m_tblTargets.Selection != null && !(null == m_tblTargets.Selection.SelectedItem));
        }

        /// <summary>
        /// Fills the list once the form is visible, then lets the hardware manager's current target
        /// override the default pick; if that target has no row, the setter clears the selection.
        /// </summary>
        private void CyAttachDebugForm_Shown(object sender, EventArgs e)
        {
            UpdateTargetList();
            if (m_hwMgr.SelectedTarget != null)
            {
                SelectedTarget = m_hwMgr.SelectedTarget;
            }
        }

        /// <summary>
        /// Runs on every close, passing the channel of the manager's selected target, or null when
        /// there is none. OK commits a new target before Close, so after OK this is the channel of
        /// the newly chosen target.
        /// </summary>
        private void CyAttachDebugForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            BrinoVexUtils.UnAcquireChannels(m_hwMgr.SelectedTarget?.Channel);
        }

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            // The text box changes only when the user confirms the file dialog; cancelling leaves
            // the current path.
            using (OpenFileDialog ofdImage = new OpenFileDialog())
            {
                // Configure the OpenFileDialog Instance
                ofdImage.FilterIndex = 255;
                ofdImage.FileName = String.Empty;
                ofdImage.RestoreDirectory = true;
                ofdImage.Filter = m_validExtensions;

                // Process input if the user clicked OK.
                if (ofdImage.ShowDialog() == DialogResult.OK)
                {
                    // Open the image
                    m_txtDebug.Text = ofdImage.FileName;
                }
            }
        }

        /// <summary>
        /// Commits the chosen target and closes with OK. A target that is the manager's current one
        /// by reference is accepted without calling SelectTarget. On failure the error goes to the
        /// status message manager and the dialog stays open for another pick.
        /// </summary>
        private void m_btnOk_Click(object sender, EventArgs e)
        {
            ICySupportedTarget targ = null;

            if (m_tblTargets.Selection is null)
            {
                return;
            }
            if (m_tblTargets.Selection.SelectedItem is null)
            {
                return;
            }

            targ = (ICySupportedTarget)m_tblTargets.Selection.SelectedItem.Tag;

            // Apply the changes if the selection is different
            if (targ != m_hwMgr.SelectedTarget)
            {
                CyErr err = m_hwMgr.SelectTarget(targ);
                if (err.IsOk)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    dbg.UnableToChangeTarget(m_msgMgr, err.Message);
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            UpdateTargetList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // Detached only under the same condition that disposes components, so a dispose
                // without components leaves the handler attached.
                m_tblTargets.Selection.SelectionChanged -= Selection_SelectionChanged;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyAttachDebugForm));
            m_btnCancel = new CyCancelButton();
            m_btnOk = new CyOkButton();
            m_lblProject = new Label();
            m_txtDebug = new TextBox();
            m_chkHalt = new CheckBox();
            m_lblTargets = new Label();
            m_pnlTargets = new Panel();
            m_btnBrowse = new Button();
            m_btnRefresh = new Button();
            SuspendLayout();
            //
            // m_btnCancel
            //
            resources.ApplyResources(m_btnCancel, "m_btnCancel");
            m_btnCancel.CausesValidation = false;
            m_btnCancel.DialogResult = DialogResult.Cancel;
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.UseVisualStyleBackColor = true;
            //
            // m_btnOk
            //
            resources.ApplyResources(m_btnOk, "m_btnOk");
            // The click handler closes the dialog once the target is taken (a button result would
            // close it first, and the close releases the probe).
            m_btnOk.DialogResult = DialogResult.None;
            m_btnOk.Name = "m_btnOk";
            m_btnOk.UseVisualStyleBackColor = true;
            m_btnOk.Click += m_btnOk_Click;
            //
            // m_lblProject
            //
            resources.ApplyResources(m_lblProject, "m_lblProject");
            m_lblProject.Name = "m_lblProject";
            //
            // m_txtDebug
            //
            resources.ApplyResources(m_txtDebug, "m_txtDebug");
            m_txtDebug.AutoCompleteMode = AutoCompleteMode.Suggest;
            m_txtDebug.AutoCompleteSource = AutoCompleteSource.FileSystem;
            m_txtDebug.Name = "m_txtDebug";
            //
            // m_chkHalt
            //
            resources.ApplyResources(m_chkHalt, "m_chkHalt");
            m_chkHalt.Name = "m_chkHalt";
            m_chkHalt.UseVisualStyleBackColor = true;
            //
            // m_lblTargets
            //
            resources.ApplyResources(m_lblTargets, "m_lblTargets");
            m_lblTargets.Name = "m_lblTargets";
            //
            // m_pnlTargets
            //
            resources.ApplyResources(m_pnlTargets, "m_pnlTargets");
            m_pnlTargets.BorderStyle = BorderStyle.FixedSingle;
            m_pnlTargets.Name = "m_pnlTargets";
            //
            // m_btnBrowse
            //
            resources.ApplyResources(m_btnBrowse, "m_btnBrowse");
            m_btnBrowse.Name = "m_btnBrowse";
            m_btnBrowse.UseVisualStyleBackColor = true;
            m_btnBrowse.Click += m_btnBrowse_Click;
            //
            // m_btnRefresh
            //
            resources.ApplyResources(m_btnRefresh, "m_btnRefresh");
            m_btnRefresh.Name = "m_btnRefresh";
            m_btnRefresh.UseVisualStyleBackColor = true;
            m_btnRefresh.Click += OnRefreshButtonClick;
            //
            // CyAttachDebugForm
            //
            AcceptButton = m_btnOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = m_btnCancel;
            Controls.Add(m_btnRefresh);
            Controls.Add(m_btnBrowse);
            Controls.Add(m_lblTargets);
            Controls.Add(m_chkHalt);
            Controls.Add(m_txtDebug);
            Controls.Add(m_lblProject);
            Controls.Add(m_btnOk);
            Controls.Add(m_btnCancel);
            Controls.Add(m_pnlTargets);
            Name = "CyAttachDebugForm";
            FormClosed += CyAttachDebugForm_FormClosed;
            Shown += CyAttachDebugForm_Shown;
            ResumeLayout(false);
            PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private CyCancelButton m_btnCancel;
        private CyOkButton m_btnOk;
        private Label m_lblProject;
        private TextBox m_txtDebug;
        private CheckBox m_chkHalt;
        private Label m_lblTargets;
        private Panel m_pnlTargets;
        private Button m_btnBrowse;
        private Button m_btnRefresh;
    }
}
