/*
 * A tool window that collects a find or replace query and hands it to CyFindReplaceMgr. ShowState
 * switches among the four states by hiding the controls a state does not use and refilling Look in
 * with the manager's scopes that are valid for that state. The buttons call Run, which records
 * history, builds a query with CreateQuery and passes it to the manager's Execute, showing
 * argument and file errors in a message box. Escape and the close button only hide the window, so
 * its history and settings survive.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// The find and replace window, in one of four states (Quick Find, Quick Replace, Find in
    /// Files, Replace in Files): what to find and replace it with, where to look, the search
    /// options, and buttons for the operations the state offers. Closing only hides it.
    /// </summary>
    public class CyFindReplaceForm : Form
    {
        private readonly CyFindReplaceMgr m_mgr;
        /// <summary>
        /// Indexed by CyFindReplaceState: button i carries state i in its Tag, and ShowState checks
        /// m_states[(int)state].
        /// </summary>
        private readonly RadioButton[] m_states;
        private readonly ComboBox m_findWhat = new ComboBox { Width = 300 };
        private readonly Label m_replaceLabel = new Label { Text = "Re&place with:", AutoSize = true };
        private readonly ComboBox m_replaceWith = new ComboBox { Width = 300 };
        private readonly ComboBox m_lookIn = new ComboBox { Width = 264 };
        private readonly Button m_browse = new Button { Text = "...", Width = 32 };
        private readonly CheckBox m_subFolders = new CheckBox { Text = "Include sub-fol&ders", AutoSize = true, Checked = true };
        private readonly CheckBox m_matchCase = new CheckBox { Text = "Match &case", AutoSize = true };
        private readonly CheckBox m_wholeWord = new CheckBox { Text = "Match &whole word", AutoSize = true };
        private readonly CheckBox m_searchUp = new CheckBox { Text = "Search &up", AutoSize = true };
        private readonly CheckBox m_use = new CheckBox { Text = "Us&e:", AutoSize = true };
        private readonly ComboBox m_useType = new ComboBox { Width = 180, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label m_resultsLabel = new Label { Text = "Result options:", AutoSize = true };
        private readonly RadioButton m_results1 = new RadioButton { Text = "Find Results &1 window", AutoSize = true, Checked = true };
        private readonly RadioButton m_results2 = new RadioButton { Text = "Find Results &2 window", AutoSize = true };
        private readonly CheckBox m_namesOnly = new CheckBox { Text = "Display file names &only", AutoSize = true };
        private readonly CheckBox m_keepOpen = new CheckBox { Text = "&Keep modified files open after Replace All", AutoSize = true };
        private readonly Button m_findNext = new Button { Text = "&Find Next", AutoSize = true };
        private readonly Button m_replace = new Button { Text = "&Replace", AutoSize = true };
        private readonly Button m_findAll = new Button { Text = "Find &All", AutoSize = true };
        private readonly Button m_replaceAll = new Button { Text = "Replace A&ll", AutoSize = true };

        public CyFindReplaceForm(CyFindReplaceMgr mgr, Form owner)
        {
            m_mgr = mgr;
            Owner = owner;
            Text = "Find and Replace";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            KeyPreview = true;

            // The order of these four names must match the order of the CyFindReplaceState values,
            // since each button's state is its position.
            m_states = new[] { "Quick Find", "Quick Replace", "Find in Files", "Replace in Files" }
                .Select((text, i) => new RadioButton { Text = text, Appearance = Appearance.Button, AutoSize = true, Tag = (CyFindReplaceState)i }).ToArray();
            foreach (RadioButton state in m_states)
            {
                // CheckedChanged also fires for the button losing the check, so only the newly
                // checked one acts. It passes null so that Find what keeps its text. When
                // ShowState itself checks a button that was not checked, this handler re-enters
                // ShowState once before the outer call goes on.
                state.CheckedChanged += delegate { if (state.Checked) { ShowState((CyFindReplaceState)state.Tag, null); } };
            }
            m_useType.Items.AddRange(new object[] { "Wildcards", "Regular expressions" });
            // Index 0 stands for wildcards in CreateQuery.
            m_useType.SelectedIndex = 0;
            m_browse.Click += Browse_Click;
            m_findNext.Click += delegate { Run(CyFindReplaceOperation.FIND_NEXT); };
            m_replace.Click += delegate { Run(CyFindReplaceOperation.REPLACE); };
            m_findAll.Click += delegate { Run(CyFindReplaceOperation.FIND_ALL); };
            m_replaceAll.Click += delegate { Run(CyFindReplaceOperation.REPLACE_ALL); };

            // The window sizes itself to this top-down panel, so controls that a state hides take
            // no room.
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Padding = new Padding(6) };
            panel.Controls.AddRange(new Control[] {
                Row(m_states),
                new Label { Text = "Fi&nd what:", AutoSize = true }, m_findWhat,
                m_replaceLabel, m_replaceWith,
                new Label { Text = "Look &in:", AutoSize = true }, Row(m_lookIn, m_browse),
                m_subFolders, m_matchCase, m_wholeWord, m_searchUp, Row(m_use, m_useType),
                m_resultsLabel, m_results1, m_results2, m_namesOnly, m_keepOpen,
                Row(m_findNext, m_replace, m_findAll, m_replaceAll) });
            Controls.Add(panel);
        }

        public CyFindReplaceState State { get; private set; }

        /// <summary>
        /// Lays controls side by side on one line without wrapping.
        /// </summary>
        private static FlowLayoutPanel Row(params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0) };
            row.Controls.AddRange(controls);
            return row;
        }

        /// <summary>
        /// Shows the window in a state, with the controls and buttons of that state; a text given
        /// goes into Find what.
        /// </summary>
        public void ShowState(CyFindReplaceState state, string findWhat)
        {
            State = state;
            m_states[(int)state].Checked = true;
            // Find in Files hides Replace with, Search up, Find Next and Replace, shows the folder
            // and result options, and makes Find All the Enter button. Quick Replace shows Replace
            // with, Replace and Replace All, and hides Find All.
            bool replace = state == CyFindReplaceState.REPLACE || state == CyFindReplaceState.REPLACE_IN_FILES;
            bool inFiles = state == CyFindReplaceState.FIND_IN_FILES || state == CyFindReplaceState.REPLACE_IN_FILES;
            m_replaceLabel.Visible = m_replaceWith.Visible = replace;
            m_browse.Visible = m_subFolders.Visible = m_resultsLabel.Visible = m_results1.Visible = m_results2.Visible = m_namesOnly.Visible = inFiles;
            m_keepOpen.Visible = state == CyFindReplaceState.REPLACE_IN_FILES;
            m_searchUp.Visible = !inFiles;
            m_findNext.Visible = state != CyFindReplaceState.FIND_IN_FILES;
            m_replace.Visible = m_replaceAll.Visible = replace;
            m_findAll.Visible = !replace;
            AcceptButton = state == CyFindReplaceState.FIND_IN_FILES ? m_findAll : m_findNext;

            // The text shown before the refill is kept, so that the same scope (matched by display
            // name) or a typed folder can survive the change of state.
            string lookIn = m_lookIn.Text;
            m_lookIn.Items.Clear();
            m_lookIn.Items.AddRange(m_mgr.Scopes.Where(s => s.IsValid(state)).ToArray());
            ICyFindReplaceScope scope = m_lookIn.Items.Cast<ICyFindReplaceScope>().FirstOrDefault(s => s.DisplayName == lookIn);
            // In an in-files state, a typed folder path that exists and names no scope is left as
            // it is. In every other case the matching scope is reselected; if none matches, the
            // last valid scope is chosen for in-files states and the first for the others.
            if (scope != null || !inFiles || !Directory.Exists(lookIn))
            {
                // Files are looked for in the widest scope at first: the project's, when open.
                m_lookIn.SelectedItem = scope ?? (inFiles ? m_lookIn.Items.Cast<object>().LastOrDefault() : m_lookIn.Items.Cast<object>().FirstOrDefault());
            }
            // Null or empty text leaves the previous Find what in place.
            if (!string.IsNullOrEmpty(findWhat))
            {
                m_findWhat.Text = findWhat;
            }
            // The position is set only when the window was hidden, so a place the user moves it to
            // holds while it stays open.
            if (!Visible)
            {
                Show();
                // At the main window's top right, off the start of the text.
                Location = new System.Drawing.Point(Owner.Right - Width - 24, Owner.Top + 96);
            }
            Activate();
            // Find what gets focus with its text selected, ready to be typed over.
            m_findWhat.Focus();
            m_findWhat.SelectAll();
        }

        /// <summary>
        /// What the window's controls ask for.
        /// </summary>
        public CyFindReplaceQuery CreateQuery()
        {
            // Options whose controls the state hides are left out. Search up counts only outside
            // files; sub-folders and file-names-only count only in files.
            bool inFiles = State == CyFindReplaceState.FIND_IN_FILES || State == CyFindReplaceState.REPLACE_IN_FILES;
            CyFindReplaceSearchOptions options = CyFindReplaceSearchOptions.NONE;
            options |= m_matchCase.Checked ? CyFindReplaceSearchOptions.MATCH_CASE : 0;
            options |= m_wholeWord.Checked ? CyFindReplaceSearchOptions.MATCH_WHOLE_WORD : 0;
            options |= !inFiles && m_searchUp.Checked ? CyFindReplaceSearchOptions.SEARCH_BACKWARDS : 0;
            options |= inFiles && m_subFolders.Checked ? CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS : 0;
            CyFindReplaceResultOptions results = m_results2.Checked ? CyFindReplaceResultOptions.RESULT_WINDOW_2 : CyFindReplaceResultOptions.RESULT_WINDOW_1;
            results |= inFiles && m_namesOnly.Checked ? CyFindReplaceResultOptions.FILE_NAMES_ONLY : 0;
            // Keep open counts only while its box is visible, which is only in Replace in Files.
            results |= m_keepOpen.Visible && m_keepOpen.Checked ? CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL : 0;
            // Look in text that names no valid scope is treated as a folder path, with spaces
            // trimmed from both ends.
            ICyFindReplaceScope scope = m_lookIn.Items.Cast<ICyFindReplaceScope>().FirstOrDefault(s => s.DisplayName == m_lookIn.Text);
            // With Use unchecked the search is literal, whatever the Use list shows.
            return new CyFindReplaceQuery
            {
                FindWhat = m_findWhat.Text,
                ReplaceWith = m_replaceWith.Text,
                Options = options,
                UseType = !m_use.Checked ? CyFindReplaceUseType.LITERAL : m_useType.SelectedIndex == 0 ? CyFindReplaceUseType.WILDCARD : CyFindReplaceUseType.REGEX,
                ResultOptions = results,
                Scope = scope ?? m_mgr.CreateFolderScope(m_lookIn.Text.Trim(), m_subFolders.Checked),
            };
        }

        private void Run(CyFindReplaceOperation operation)
        {
            // Does nothing while Find what is empty.
            if (m_findWhat.Text.Length == 0)
            {
                return;
            }
            // Each box's text moves to the top of its drop-down history, and any earlier copy is
            // removed so the text appears once. Text is set again in case the removal changed it.
            foreach (ComboBox box in new[] { m_findWhat, m_replaceWith })
            {
                string text = box.Text;
                box.Items.Remove(text);
                box.Items.Insert(0, text);
                box.Text = text;
            }
            // Only these three exception types become message boxes; others propagate out of the
            // click handler.
            try
            {
                m_mgr.Execute(operation, CreateQuery());
            }
            catch (ArgumentException e)
            {
                MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (IOException e)
            {
                MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (UnauthorizedAccessException e)
            {
                MessageBox.Show(this, e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void Browse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the Look in folder only when that folder exists.
                if (Directory.Exists(m_lookIn.Text))
                {
                    dialog.SelectedPath = m_lookIn.Text;
                }
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_lookIn.Text = dialog.SelectedPath;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With KeyPreview set, the window sees Escape before the focused control does.
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing by the user is turned into hiding, which keeps the window and its history
            // for the next ShowState; closes for other reasons go through.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
