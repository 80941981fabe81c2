/*
 * Options page for general debugger settings: the constructor copies a GarneZaSettings instance
 * into checkboxes, radio buttons, a digits-only text box and a radix combo box, then wires control
 * events so that user edits raise Dirty. Values flow back into the settings object only in
 * OnApplyOk, which converts the control state to enum values, clamps the child count and calls
 * Save. UpdateControlValuesFromSettings runs at construction, on load and after ResetToDefaults.
 * It sets m_internallyUpdating while it writes, so those programmatic changes raise no Dirty.
 * Toggling m_chkCord first asks for confirmation through dbg.CordEnabled.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Debugger.Properties
{
    /// <summary>
    /// Options page that copies GarneZaSettings into its controls, raises Dirty when the user
    /// edits them, and writes them back only in OnApplyOk.
    /// </summary>
    public class GarneZaGeneralOptionsControl : System.Windows.Forms.UserControl, ICyOptionsControl
    {
        #region Private Members

        /// <summary>
        /// Combo box indexes for the radix entries; they must follow the order in which the
        /// constructor adds the four items, since both UpdateControlValuesFromSettings and
        /// OnApplyOk map radix values through these numbers.
        /// </summary>
        private const int BIN = 0;
        private const int OCT = 1;
        private const int DEC = 2;
        private const int HEX = 3;        

        private GarneZaSettings m_settings;
        /// <summary>
        /// Guards adding and removing Dirty handlers.
        /// </summary>
        private object m_lock = new object();
        /// <summary>
        /// True only while UpdateControlValuesFromSettings writes to the controls; both change
        /// handlers check it so that loading values does not mark the page dirty.
        /// </summary>
        private bool m_internallyUpdating;

        #endregion

        #region Constructors

        public GarneZaGeneralOptionsControl(GarneZaSettings settings)
        {
            // The controls must exist before items are added and values are loaded.
            InitializeComponent();

            m_settings = settings;

            //Add the radix items
            m_cboRadix.Items.Add(cydebugviewmsg.generic_menu_bin);
            m_cboRadix.Items.Add(cydebugviewmsg.generic_menu_oct);
            m_cboRadix.Items.Add(cydebugviewmsg.generic_menu_dec);
            m_cboRadix.Items.Add(cydebugviewmsg.generic_menu_hex);

            // The radix items are added first so that SelectedIndex 0–3 is valid, and values are
            // loaded before the change handlers are attached.
            UpdateControlValuesFromSettings();

            m_chkDeleteAll.CheckedChanged += StateChanged;
            m_chkSoureMatch.CheckedChanged += StateChanged;
            m_txtChildren.TextChanged += StateChanged;
            m_txtChildren.KeyPress += m_txtChildren_KeyPress;
            m_radBreakpoint.CheckedChanged += StateChanged;
            m_radMain.CheckedChanged += StateChanged;
            m_radResetVector.CheckedChanged += StateChanged;
            m_radNever.CheckedChanged += StateChanged;
            m_radOnEach.CheckedChanged += StateChanged;
            m_radOnFirst.CheckedChanged += StateChanged;
            m_cboRadix.SelectedIndexChanged += StateChanged;
            // The m_chkCord box gets its own handler, which asks for confirmation before raising
            // Dirty.
            m_chkCord.CheckedChanged += CordStateChanged;
            m_chkReset.CheckedChanged += StateChanged;
            m_chkDisassembly.CheckedChanged += StateChanged;
            m_chkBuildFailDebug.CheckedChanged += StateChanged;
        }

        /// <summary>
        /// Removes the event handlers from the controls; Dispose calls it only when disposing is
        /// true.
        /// </summary>
        private void PerformDispose()
        {
            m_chkDeleteAll.CheckedChanged -= StateChanged;
            m_chkSoureMatch.TextChanged -= StateChanged;
            m_txtChildren.TextChanged -= StateChanged;
            m_txtChildren.KeyPress -= m_txtChildren_KeyPress;
            m_radBreakpoint.CheckedChanged -= StateChanged;
            m_radMain.CheckedChanged -= StateChanged;
            m_radResetVector.CheckedChanged -= StateChanged;
            m_radNever.CheckedChanged -= StateChanged;
            m_radOnEach.CheckedChanged -= StateChanged;
            m_radOnFirst.CheckedChanged -= StateChanged;
            m_cboRadix.SelectedIndexChanged -= StateChanged;
            m_chkCord.CheckedChanged -= CordStateChanged;
            m_chkReset.CheckedChanged -= StateChanged;
            m_chkDisassembly.CheckedChanged -= StateChanged;
            m_chkBuildFailDebug.CheckedChanged -= StateChanged;
        }

        void m_txtChildren_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marks every key outside '0'–'9' as handled so the text box drops it, then lets
            // backspace and character 127 through again. Example: 'a' is dropped, '7' is kept, and
            // '\b' is first marked handled and then released.
            if (e.KeyChar < '0' || e.KeyChar > '9')
                e.Handled = true;

            if (e.KeyChar == '\b' || e.KeyChar == 127)
                e.Handled = false;
        }

        #endregion

        #region EventHandlers

        private void CordStateChanged(object sender, EventArgs e)
        {
            if (!m_internallyUpdating)
            {
                // Runs on every check or uncheck of m_chkCord outside internal updates; the result
                // of dbg.CordEnabled decides whether the change counts.
                NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult result = dbg.CordEnabled(CyApp.GetCurrentApp().MessageManager);

                // Only YES raises Dirty; any other answer leaves the box toggled without marking
                // the page dirty.
                if (NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult.YES == result)
                {
                    CyBasic.RaiseEvent(m_dirty, this, e);
                }
            }
        }

        /// <summary>
        /// Shared handler for every other control; it raises Dirty for user edits only.
        /// </summary>
        void StateChanged(object sender, EventArgs e)
        {
            if (!m_internallyUpdating)
            {
                CyBasic.RaiseEvent(m_dirty, this, e);
            }
        }


        #endregion

        #region Settings Methods

        private void UpdateControlValuesFromSettings()
        {
            // Set first so that the CheckedChanged, TextChanged and SelectedIndexChanged events
            // fired by the writes below are ignored.
            m_internallyUpdating = true;

            m_chkDeleteAll.Checked = m_settings.DeleteAll;
            m_chkSoureMatch.Checked = m_settings.SourceMatch;
            m_txtChildren.Text = m_settings.ExpandChildren.ToString();
            m_chkCord.Checked = m_settings.DisableClearOnRead;
            m_chkReset.Checked = m_settings.AutoResetAfterProgram;
            m_chkDisassembly.Checked = m_settings.AutoOpenDisassembly;
            m_chkBuildFailDebug.Checked = m_settings.AllowDebugIfBuildFailed;

            // A radix outside these four cases leaves the current combo selection as it is.
            switch (m_settings.DefaultRadix)
            {
                case CyAutoDbgRadix.Bin:
                    m_cboRadix.SelectedIndex = BIN;
                    break;
                case CyAutoDbgRadix.Dec:
                    m_cboRadix.SelectedIndex = DEC;
                    break;
                case CyAutoDbgRadix.Oct:
                    m_cboRadix.SelectedIndex = OCT;
                    break;
                case CyAutoDbgRadix.Hex:
                    m_cboRadix.SelectedIndex = HEX;
                    break;
            }
            m_cboRadix.SelectedValue = m_settings.DefaultRadix;

            // Checking a radio button unchecks the others in its group box, so one assignment per
            // switch is enough; a value outside the cases leaves the previous choice checked.
            switch (m_settings.RunTo)
            {
                case CyRunDebugTill.FIRST_BREAKPOINT:
                    m_radBreakpoint.Checked = true;
                    break;
                case CyRunDebugTill.MAIN:
                    m_radMain.Checked = true;
                    break;
                case CyRunDebugTill.RESET_VECTOR:
                    m_radResetVector.Checked = true;
                    break;
            }

            switch (m_settings.BreakpointWarnings)
            {
                case CySwBreakpointWarnLevel.NEVER:
                    m_radNever.Checked = true;
                    break;
                case CySwBreakpointWarnLevel.ON_EACH:
                    m_radOnEach.Checked = true;
                    break;
                case CySwBreakpointWarnLevel.ON_FIRST:
                    m_radOnFirst.Checked = true;
                    break;
            }  

            m_internallyUpdating = false;
        }

        #endregion

        #region Overrides

        protected override void OnLoad( EventArgs e )
        {
            // Reloads from the settings each time the control loads, so it shows the stored values
            // when displayed.
            UpdateControlValuesFromSettings();

            base.OnLoad(e);
        }

        #endregion

        #region ICyOptionsControl Implementations

        private event EventHandler m_dirty;
        /// <summary>
        /// Add and remove run under m_lock; the change handlers invoke the private m_dirty through
        /// CyBasic.RaiseEvent.
        /// </summary>
        public event EventHandler Dirty { add { lock ( m_lock ) m_dirty += value; } remove { lock ( m_lock ) m_dirty -= value; } }

        public Control Control { get { return this ; } }

        /// <summary>
        /// Writes every control back to m_settings and then saves; this is the only place where
        /// control state reaches the settings.
        /// </summary>
        public void OnApplyOk()
        {
            m_settings.SourceMatch = m_chkSoureMatch.Checked;
            m_settings.DeleteAll = m_chkDeleteAll.Checked;
            m_settings.AutoResetAfterProgram = m_chkReset.Checked;
            m_settings.DisableClearOnRead = m_chkCord.Checked;
            m_settings.AutoOpenDisassembly = m_chkDisassembly.Checked;
            m_settings.AllowDebugIfBuildFailed = m_chkBuildFailDebug.Checked;
	
            int expandChildren;
            // Text that does not parse, such as an empty box, leaves ExpandChildren unchanged.
            // Parsed values are clamped: 0 becomes 1 and 5000 becomes 999.
            if( int.TryParse(m_txtChildren.Text, out expandChildren ) )
            {
                if (expandChildren < 1)
                    expandChildren = 1;
                if (expandChildren > 1000)
                    expandChildren = 999;

                m_settings.ExpandChildren = expandChildren;
            }

            // With no item selected (index -1), no case matches and DefaultRadix keeps its value.
            switch (m_cboRadix.SelectedIndex)
            {
                case BIN:
                    m_settings.DefaultRadix = CyAutoDbgRadix.Bin;
                    break;
                case OCT:
                    m_settings.DefaultRadix = CyAutoDbgRadix.Oct;
                    break;
                case DEC:
                    m_settings.DefaultRadix = CyAutoDbgRadix.Dec;
                    break;
                case HEX:
                    m_settings.DefaultRadix = CyAutoDbgRadix.Hex;
                    break;
            }
           
            // When neither the reset-vector radio nor the breakpoint radio is checked, RunTo falls
            // back to MAIN; the warning choice below likewise falls back to ON_FIRST.
            if( m_radResetVector.Checked )
            {
                m_settings.RunTo = CyRunDebugTill.RESET_VECTOR ;
            }
            else if( m_radBreakpoint.Checked )
            {
                m_settings.RunTo = CyRunDebugTill.FIRST_BREAKPOINT ;
            }
            else
            {
                m_settings.RunTo = CyRunDebugTill.MAIN ;
            }

            if( m_radNever.Checked )
            {
                m_settings.BreakpointWarnings = CySwBreakpointWarnLevel.NEVER ;
            }
            else if( m_radOnEach.Checked )
            {
                m_settings.BreakpointWarnings = CySwBreakpointWarnLevel.ON_EACH ;
            }
            else
            {
                m_settings.BreakpointWarnings = CySwBreakpointWarnLevel.ON_FIRST ;
            }

            // Writes the stored value back into the box so it shows the result of parsing and
            // clamping; after an input of 0 the box reads 1.
            m_txtChildren.Text = m_settings.ExpandChildren.ToString();
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // These names must match the setting property names on GarneZaSettings. A setting
            // left out of this list keeps its user value on reset.
            m_settings.ResetSetting(new String[] { "SourceMatch", "DeleteAll", "ExpandChildren", "RunTo", "BreakpointWarnings", "DefaultRadix", "AutoResetAfterProgram", "DisableClearOnRead", "AutoOpenDisassembly", "AllowDebugIfBuildFailed" });
            // Reloads the controls under m_internallyUpdating, so the reset itself raises no
            // Dirty.
            UpdateControlValuesFromSettings();
        }

        #endregion

        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Must inherit from implemented interface")]
        protected override void Dispose(bool disposing)
        {
            // Handlers are detached only on an explicit dispose, before the components and the
            // base are disposed.
            if (disposing)
                PerformDispose();

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Holds the designer components; Dispose releases them when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox m_chkDeleteAll;
        private System.Windows.Forms.CheckBox m_chkSoureMatch;
        private System.Windows.Forms.Label m_lblExpand;
        private System.Windows.Forms.Label m_lblChildren;
        private System.Windows.Forms.TextBox m_txtChildren;
        /// <summary>
        /// The three run-to radios sit in groupBox1 and the three warning radios sit in groupBox2,
        /// so each set is mutually exclusive on its own.
        /// </summary>
        private System.Windows.Forms.RadioButton m_radResetVector;
        private System.Windows.Forms.RadioButton m_radMain;
        private System.Windows.Forms.RadioButton m_radBreakpoint;
        private System.Windows.Forms.RadioButton m_radOnFirst;
        private System.Windows.Forms.RadioButton m_radNever;
        private System.Windows.Forms.RadioButton m_radOnEach;
        private System.Windows.Forms.Label m_lblRadix;
        private System.Windows.Forms.ComboBox m_cboRadix;
        private System.Windows.Forms.CheckBox m_chkCord;
        private System.Windows.Forms.CheckBox m_chkReset;
        private System.Windows.Forms.CheckBox m_chkDisassembly;
        private System.Windows.Forms.CheckBox m_chkBuildFailDebug;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// Designer setup: text, size and position come from the resource file through
        /// ApplyResources. The Checked values set here are replaced by stored values when
        /// UpdateControlValuesFromSettings runs in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GarneZaGeneralOptionsControl));
            m_chkDeleteAll = new CheckBox();
            m_chkSoureMatch = new CheckBox();
            m_lblExpand = new Label();
            m_lblChildren = new Label();
            m_txtChildren = new TextBox();
            m_radResetVector = new RadioButton();
            m_radMain = new RadioButton();
            m_radBreakpoint = new RadioButton();
            m_radOnFirst = new RadioButton();
            m_radNever = new RadioButton();
            m_radOnEach = new RadioButton();
            m_lblRadix = new Label();
            m_cboRadix = new ComboBox();
            m_chkCord = new CheckBox();
            m_chkReset = new CheckBox();
            m_chkDisassembly = new CheckBox();
            m_chkBuildFailDebug = new CheckBox();
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            SuspendLayout();
            // 
            // m_chkDeleteAll
            // 
            resources.ApplyResources(m_chkDeleteAll, "m_chkDeleteAll");
            m_chkDeleteAll.Name = "m_chkDeleteAll";
            m_chkDeleteAll.UseVisualStyleBackColor = true;
            // 
            // m_chkSoureMatch
            // 
            resources.ApplyResources(m_chkSoureMatch, "m_chkSoureMatch");
            m_chkSoureMatch.Name = "m_chkSoureMatch";
            m_chkSoureMatch.UseVisualStyleBackColor = true;
            // 
            // m_lblExpand
            // 
            resources.ApplyResources(m_lblExpand, "m_lblExpand");
            m_lblExpand.Name = "m_lblExpand";
            // 
            // m_lblChildren
            // 
            resources.ApplyResources(m_lblChildren, "m_lblChildren");
            m_lblChildren.Name = "m_lblChildren";
            // 
            // m_txtChildren
            // 
            resources.ApplyResources(m_txtChildren, "m_txtChildren");
            m_txtChildren.Name = "m_txtChildren";
            // 
            // m_radResetVector
            // 
            resources.ApplyResources(m_radResetVector, "m_radResetVector");
            m_radResetVector.Name = "m_radResetVector";
            m_radResetVector.UseVisualStyleBackColor = true;
            // 
            // m_radMain
            // 
            resources.ApplyResources(m_radMain, "m_radMain");
            m_radMain.Checked = true;
            m_radMain.Name = "m_radMain";
            m_radMain.TabStop = true;
            m_radMain.UseVisualStyleBackColor = true;
            // 
            // m_radBreakpoint
            // 
            resources.ApplyResources(m_radBreakpoint, "m_radBreakpoint");
            m_radBreakpoint.Name = "m_radBreakpoint";
            m_radBreakpoint.UseVisualStyleBackColor = true;
            // 
            // m_radOnFirst
            // 
            resources.ApplyResources(m_radOnFirst, "m_radOnFirst");
            m_radOnFirst.Checked = true;
            m_radOnFirst.Name = "m_radOnFirst";
            m_radOnFirst.TabStop = true;
            m_radOnFirst.UseVisualStyleBackColor = true;
            // 
            // m_radNever
            // 
            resources.ApplyResources(m_radNever, "m_radNever");
            m_radNever.Name = "m_radNever";
            m_radNever.UseVisualStyleBackColor = true;
            // 
            // m_radOnEach
            // 
            resources.ApplyResources(m_radOnEach, "m_radOnEach");
            m_radOnEach.Name = "m_radOnEach";
            m_radOnEach.UseVisualStyleBackColor = true;
            // 
            // m_lblRadix
            // 
            resources.ApplyResources(m_lblRadix, "m_lblRadix");
            m_lblRadix.Name = "m_lblRadix";
            // 
            // m_cboRadix
            // 
            resources.ApplyResources(m_cboRadix, "m_cboRadix");
            m_cboRadix.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cboRadix.FormattingEnabled = true;
            m_cboRadix.Name = "m_cboRadix";
            // 
            // m_chkCord
            // 
            resources.ApplyResources(m_chkCord, "m_chkCord");
            m_chkCord.Checked = true;
            m_chkCord.CheckState = CheckState.Checked;
            m_chkCord.Name = "m_chkCord";
            m_chkCord.UseVisualStyleBackColor = true;
            // 
            // m_chkReset
            // 
            resources.ApplyResources(m_chkReset, "m_chkReset");
            m_chkReset.Checked = true;
            m_chkReset.CheckState = CheckState.Checked;
            m_chkReset.Name = "m_chkReset";
            m_chkReset.UseVisualStyleBackColor = true;
            // 
            // m_chkDisassembly
            // 
            resources.ApplyResources(m_chkDisassembly, "m_chkDisassembly");
            m_chkDisassembly.Checked = true;
            m_chkDisassembly.CheckState = CheckState.Checked;
            m_chkDisassembly.Name = "m_chkDisassembly";
            m_chkDisassembly.UseVisualStyleBackColor = true;
            // 
            // m_chkBuildFailDebug
            // 
            resources.ApplyResources(m_chkBuildFailDebug, "m_chkBuildFailDebug");
            m_chkBuildFailDebug.Name = "m_chkBuildFailDebug";
            m_chkBuildFailDebug.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(m_radResetVector);
            groupBox1.Controls.Add(m_radBreakpoint);
            groupBox1.Controls.Add(m_radMain);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(m_radNever);
            groupBox2.Controls.Add(m_radOnEach);
            groupBox2.Controls.Add(m_radOnFirst);
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(m_lblRadix, 0, 0);
            tableLayoutPanel1.Controls.Add(m_cboRadix, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(m_lblExpand, 0, 0);
            tableLayoutPanel2.Controls.Add(m_txtChildren, 1, 0);
            tableLayoutPanel2.Controls.Add(m_lblChildren, 2, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // GarneZaGeneralOptionsControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel2);
            Controls.Add(tableLayoutPanel1);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(m_chkBuildFailDebug);
            Controls.Add(m_chkDisassembly);
            Controls.Add(m_chkReset);
            Controls.Add(m_chkCord);
            Controls.Add(m_chkSoureMatch);
            Controls.Add(m_chkDeleteAll);
            Name = "GarneZaGeneralOptionsControl";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
