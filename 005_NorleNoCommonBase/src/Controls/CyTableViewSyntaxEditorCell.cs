/*
 * A table cell whose editing control is a single-line syntax editor with an IntelliPrompt member
 * list. When the table asks for an editor, CreateEditingControlImpl builds a nested editor control
 * seeded with the cell text, then copies in the cell's language, member items and image list where
 * these are set. The nested control reports each user text change to the owning table as a dirty
 * cell. It opens or closes the member list as the current word changes. It maps Tab, Return and
 * Escape either to the member list or to ending or cancelling the table edit. Language, items and
 * image list are read only when the editor is created, so they must be set before editing starts.
 */
namespace NorleNo.Common.Base.Controls
{
    using System.Diagnostics;
    using ActiproSoftware.SyntaxEditor;
    using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    [DebuggerDisplay("Text={Text}")]
    public class CyTableViewSyntaxEditorCell : CyTableViewTextCell
    {
        private DynamicSyntaxLanguage language;
        private IntelliPromptMemberListItem[] memberListItems;
        private ImageList memberImageList;

        #region Public Properties
        public DynamicSyntaxLanguage Language
        {
            get { return language; }
            set { language = value; }
        }

        public IntelliPromptMemberListItem[] MemberListItems
        {
            get { return memberListItems; }
            set { memberListItems = value; }
        }

        public ImageList MemberImageList
        {
            get { return memberImageList; }
            set { memberImageList = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The parameterless and text-only constructors pass false for spansAllCells to the base
        /// cell.
        /// </summary>
        public CyTableViewSyntaxEditorCell()
            : base(false)
        {
        }

        public CyTableViewSyntaxEditorCell(string text)
            : base(false, text)
        {
        }

        public CyTableViewSyntaxEditorCell(bool spansAllCells)
            : base(spansAllCells)
        {
        }

        public CyTableViewSyntaxEditorCell(bool spansAllCells, string text)
            : base(spansAllCells, text)
        {
        }
        
        #endregion

        /// <summary>
        /// Each call builds a new editor. Properties that are null leave the editor's own defaults
        /// in place, and later changes to them do not reach an editor that already exists.
        /// </summary>
        protected override ICyTabelViewEditingControl CreateEditingControlImpl()
        {
            CyEditingSyntaxEditor syntaxEditor = new CyEditingSyntaxEditor(OwningTable, Text);

            if (Language != null)
            {
                syntaxEditor.Document.Language = Language;
            }

            // Case-insensitive matching agrees with the OrdinalIgnoreCase test in
            // MemberListItemStartsWith.
            syntaxEditor.IntelliPrompt.MemberList.CaseSensitiveMatch = false;
            syntaxEditor.IntelliPrompt.MemberList.CompleteOnSingleClickEnabled = true;
            syntaxEditor.IntelliPrompt.MemberList.HideOnParentFormDeactivate = true;

            if (MemberListItems != null)
            {
                syntaxEditor.IntelliPrompt.MemberList.AddRange(MemberListItems);
            }

            if (MemberImageList != null)
            {
                syntaxEditor.IntelliPrompt.MemberList.ImageList = MemberImageList;
            }

            return syntaxEditor;
        }

        #region CyEditingSyntaxEditor
        /// <summary>
        /// Syntax editor to be used inside a text CyTableView cell
        /// </summary>
        protected class CyEditingSyntaxEditor : CySingleLineSyntaxEditor, ICyTabelViewEditingControl
        {
            private CyTableViewBase m_tableView;
            /// <summary>
            /// True only while the constructor assigns the initial Text, so OnTextChanged neither
            /// marks the cell dirty nor opens the member list for the starting value.
            /// </summary>
            private readonly bool m_initializing;

            public bool CanCopy
            {
                get { return false; }
            }

            public bool CanCut
            {
                get { return false; }
            }

            public bool CanPaste
            {
                get { return false; }
            }

            public Control EditingControl
            {
                get { return this; }
            }

            public object EditingControlFormattedValue
            {
                get { return Text; }
                // A null value throws here, because ToString is called on it.
                set
                {
                    Text = value.ToString();
                }
            }

            public CyEditingSyntaxEditor(CyTableViewBase tableView, string initialValue)
            {
                m_initializing = true;
                
                m_tableView = tableView;

                // set properties for the edit control
                this.Text = initialValue;
                this.Dock = DockStyle.Fill;                
                // The border draws nothing and has zero width, so the editor fills the cell with
                // no frame.
                this.Renderer = new VisualStudio2005SyntaxEditorRenderer { Border = new CyEmptyBorder() };

                m_initializing = false;
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                // On Ctrl+Space, a word at the caret completes against the list using that word's
                // range, and otherwise the whole list is shown. The key is still passed to the
                // base afterwards.
                if (e.KeyData == (Keys.Space | Keys.Control))
                {
                    TextRange textRange = SelectedView.GetCurrentWordTextRange();
                    if (textRange.Length > 0)
                    {
                        IntelliPrompt.MemberList.CompleteWord(textRange.StartOffset, textRange.Length);
                    }
                    else
                    {
                        IntelliPrompt.MemberList.Show();
                    }
                }

                base.OnKeyDown(e);
            }

            public void Copy()
            {
            }

            public void Cut()
            {
            }

            public void Paste()
            {
            }

            /// <summary>
            /// Multiline editing is switched on only when the cell style wraps lines.
            /// </summary>
            public virtual void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                Font = style.Font;
                Document.Multiline = style.LineWrap;
            }

            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll)
                {
                    SelectAll();
                }
            }

            public void SelectAll()
            {
                SelectedView.Selection.SelectAll();
            }

            /// <summary>
            /// Only user edits made while the control is visible count. For example, with an item
            /// "Name", typing "na" shows the list over the word "na", but typing "name" closes it
            /// because no item is longer than the word.
            /// </summary>
            protected override void OnTextChanged(EventArgs e)
            {
                if (!m_initializing && Visible)
                {
                    m_tableView.NotifyCurrentCellDirty(true);

                    if (MemberListItemStartsWith(SelectedView.GetCurrentWordText()))
                    {
                        TextRange textRange = SelectedView.GetCurrentWordTextRange();
                        IntelliPrompt.MemberList.Show(textRange.StartOffset, textRange.Length);
                    }
                    else
                    {
                        IntelliPrompt.MemberList.Abort();
                    }
                }

                base.OnTextChanged(e);
            }

            /// <summary>
            /// Returns true only for a non-empty word that some item starts with, ignoring case,
            /// while being strictly longer. For example, "nam" against "Name" gives true, "name"
            /// gives false because the lengths are equal, and "" always gives false.
            /// </summary>
            private bool MemberListItemStartsWith(string text)
            {
                if (text.Length > 0)
                {
                    foreach (IntelliPromptMemberListItem item in IntelliPrompt.MemberList)
                    {
                        if (item.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase) && item.Text.Length > text.Length)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            }

            /// <summary>
            /// Closing the list on leave stops it from staying open after focus moves out of the
            /// cell.
            /// </summary>
            protected override void OnLeave(EventArgs e)
            {
                if (IntelliPrompt != null)
                {
                    IntelliPrompt.MemberList.Abort();
                }

                base.OnLeave(e);
            }

            /// <summary>
            /// Up and Down count as input keys only while the list is visible, so they move its
            /// selection. Otherwise the base decides.
            /// </summary>
            protected override bool IsInputKey(Keys keyData)
            {
                switch (keyData)
                {
                    case Keys.Up:
                    case Keys.Down:
                        return IntelliPrompt.MemberList.Visible;
                    default:
                        return base.IsInputKey(keyData);
                }
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // Masking with KeyCode drops modifiers, so Shift+Tab or Ctrl+Return are handled
                // like Tab and Return.
                Keys key = (keyData & Keys.KeyCode);

                switch (key)
                {
                    case Keys.Tab:
                        // Tab completes only when the list shows a real, non-virtual selection.
                        // Otherwise it falls through to base processing.
                        if (IntelliPrompt.MemberList.Visible && !IntelliPrompt.MemberList.IsSelectionVirtual)
                        {
                            IntelliPrompt.MemberList.Complete();
                            return true;
                        }
                        break;
                    // Return is always consumed. It either completes from the list or ends the
                    // table edit, so it never inserts a line break.
                    case Keys.Return:
                        if (IntelliPrompt.MemberList.Visible && !IntelliPrompt.MemberList.IsSelectionVirtual)
                        {
                            IntelliPrompt.MemberList.Complete();
                            return true;
                        }
                        m_tableView.EndEdit();
                        return true;
                    // A first Escape only closes an open list. When no list is open, Escape
                    // cancels the table edit and gives focus back to the table.
                    case Keys.Escape:
                        if (IntelliPrompt.MemberList.Visible)
                        {
                            IntelliPrompt.MemberList.Abort();
                            return true;
                        }
                        m_tableView.CancelEdit();
                        m_tableView.Focus();
                        return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }

            /// <summary>
            /// A border that draws nothing, reports zero width and a transparent color. Clone
            /// returns a fresh instance.
            /// </summary>
            private class CyEmptyBorder : ActiproSoftware.Drawing.Border
            {
                public override ActiproSoftware.Drawing.Border Clone()
                {
                    return new CyEmptyBorder();
                }

                public override void Draw(Graphics g, Rectangle bounds, ActiproSoftware.Drawing.Sides sides)
                {
                    
                }

                public override int GetBorderWidth()
                {
                    return 0;
                }

                public override Color GetPrimaryColor()
                {
                    return Color.Transparent;
                }
            }
        } 
        #endregion
    }
}
