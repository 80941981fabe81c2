using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Provides editing capabilities for editing CY code.
    /// </summary>
    public class CySyntaxEditor :
        ActiproSoftware.SyntaxEditor.SyntaxEditor
    {
        #region IntializeComponents

        /// <summary>
		/// Initializes a new instance of the <b>CySyntaxEditor</b> class.
		/// </summary>
		public CySyntaxEditor()
			: base()
		{
            // Hooked in the constructor so every language loaded later gets the default text
            // colour fixed up.
            Document.SyntaxLanguageLoaded += new ActiproSoftware.SyntaxEditor.SyntaxLanguageEventHandler(Document_SyntaxLanguageLoaded);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Document != null)
            {
                // Detached on dispose so the document does not keep calling back into a disposed
                // editor.
                Document.SyntaxLanguageLoaded -= new ActiproSoftware.SyntaxEditor.SyntaxLanguageEventHandler(Document_SyntaxLanguageLoaded);
            }

            base.Dispose(disposing);
        }

        private void Document_SyntaxLanguageLoaded(object sender, SyntaxLanguageEventArgs e)
        {
            // Default text follows the system window text colour rather than the colour the
            // language defines.
            Document.Language.HighlightingStyles["DefaultStyle"].ForeColor = SystemColors.WindowText;
        }
        #endregion

        #region Methods
        #region GetTextRange
        /// <summary>
        /// Returns the text range for the line indicated, excluding beginning and ending whitespace.
        /// </summary>
        /// <param name="line">The line position of which to retrieve the text range.
        /// <para>NOTE: The first line in the editor corresponds to the value 1.</para></param>
        /// <returns>The text range of the line without its leading and trailing whitespace,
        /// or an empty range if the line does not exist.</returns>
        public TextRange GetTextRange(int line)
        {
            // Lines are 1-based; 0, negatives and lines past the end give an empty range at offset
            // 0.
            if ((line < 1) || (Document.Lines.Count < line))
                return new TextRange(0, 0);

            //Retrieve text range for the line indexed at less by 1 of the current value
            TextRange textRange = Document.Lines[line - 1].TextRange;

            //Token index at the start of the line
            int tokenIndex = Document.Tokens.IndexOf(textRange.FirstOffset);

            // A zero-length line is left as is, since its first token may belong to the next line.
            if (!textRange.IsZeroLength && Document.Tokens[tokenIndex].IsWhitespace)
            {
                int startOffset = Document.Tokens[tokenIndex].TextRange.EndOffset;

                textRange = new TextRange(startOffset, textRange.EndOffset);
            }

            // EndOffset is exclusive, so the last character is looked up at EndOffset - 1.
            tokenIndex = Document.Tokens.IndexOf(textRange.EndOffset - 1);
            if (!textRange.IsZeroLength && Document.Tokens[tokenIndex].IsWhitespace)
            {
                // For example, a line spanning 10 to 20 with trailing whitespace from 17 ends up
                // as 10 to 17.
                int endOffset = Document.Tokens[tokenIndex].TextRange.FirstOffset;

                textRange = new TextRange(textRange.FirstOffset, endOffset);
            }

            return textRange;
        }
        #endregion

        protected override void OnViewMouseDown(EditorViewMouseEventArgs e)
        {
            // Any multiple of three left clicks on text selects the whole line instead of the
            // default behaviour.
            if ((e.HitTestResult.Target == SyntaxEditorHitTestTarget.Text) &&
                (e.Button == MouseButtons.Left) && ((e.Clicks % 3) == 0))
            {
                // The click count is reset and default handling cancelled so the next click starts
                // a fresh sequence.
                e.ResetClickCount = true;
                e.Cancel = true;

                SelectedView.Selection.SelectToLineStart();
                // Collapsing to the line start before extending makes the selection cover exactly
                // that line.
                SelectedView.Selection.StartOffset = SelectedView.Selection.EndOffset;
                SelectedView.Selection.SelectToLineEnd();
            }

            base.OnViewMouseDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // A Tab key is an input key only while tabs are accepted and the document is editable
            if (keyData == Keys.Tab)
                return AcceptsTab && !Document.ReadOnly;
            return base.IsInputKey(keyData);
        }
        #endregion
    }

    public class CySingleLineSyntaxEditor :
        CySyntaxEditor
    {
        #region IntializeComponents
        /// <summary>
        /// Initializes a new instance of the <b>CySingleLineSyntaxEditor</b> class.
        /// </summary>
        public CySingleLineSyntaxEditor()
            : base()
        {
            // Single-line setup
            Document.Multiline = false;
            // A Tab is not taken as input here, so it moves focus.
            AcceptsTab = false;
            HideSelection = true;
            IndicatorMarginVisible = false;
            LineNumberMarginVisible = false;
            Document.Outlining.Mode = OutliningMode.None;
            // A narrow margin keeps a small selection area without the line-number or indicator
            // margins.
            SelectionMarginWidth = 6;
        }
        #endregion
    }
}
