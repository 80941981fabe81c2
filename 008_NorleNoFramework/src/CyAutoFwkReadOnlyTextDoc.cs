/*
 * Gives automation access to a syntax editor's text by line and offset within the line, plus
 * selection, caret and clipboard. Subclasses supply the editor, which is read again on each call.
 * CheckLine bounds a line, and GetOffset turns a line and offset pair into an absolute text
 * offset. A bad argument returns an error and leaves the editor unchanged.
 */
using System;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of text shown in a syntax editor. Lines and the offsets in a line are
    /// counted from 0.
    /// </summary>
    public abstract class CyAutoFwkReadOnlyTextDoc : ICyAutoFwkReadOnlyTextDoc
    {
        protected abstract SyntaxEditor Editor { get; }

        public int LineCount
        {
            get { return Editor.Document.Lines.Count; }
        }

        public CyAutoErr GetCharCount(int line, out int count)
        {
            // The out value is set before the check, so it is defined even when the line is out of
            // range.
            count = 0;
            CyAutoErr err = CheckLine(line);
            if (err.IsOk)
            {
                count = Editor.Document.Lines[line].TextRange.Length;
            }
            return err;
        }

        public CyAutoErr GetText(int line, out string text)
        {
            text = null;
            CyAutoErr err = CheckLine(line);
            if (err.IsOk)
            {
                text = Editor.Document.Lines[line].Text;
            }
            return err;
        }

        public CyAutoErr GetAllText(out string text)
        {
            text = Editor.Document.Text;
            return CyAutoErr.Ok;
        }

        public CyAutoErr SelectText(int startLine, int startOffset, int endLine, int endOffset)
        {
            int start, end;
            // Both ends are converted before anything changes, so a bad end leaves the old
            // selection in place. Nothing requires the start to come before the end.
            CyAutoErr err = GetOffset(startLine, startOffset, out start);
            if (err.IsOk)
            {
                err = GetOffset(endLine, endOffset, out end);
                if (err.IsOk)
                {
                    Editor.SelectedView.Selection.StartOffset = start;
                    Editor.SelectedView.Selection.EndOffset = end;
                }
            }
            return err;
        }

        public string SelectedText
        {
            get { return Editor.SelectedText; }
        }

        public CyAutoErr CopySelectedTextToClipboard()
        {
            // With nothing selected, the clipboard keeps its contents and the call still succeeds.
            if (Editor.SelectionLength > 0)
            {
                Clipboard.SetText(Editor.SelectedText);
            }
            return CyAutoErr.Ok;
        }

        public CyAutoErr SetCursorPosition(int line, int offset)
        {
            int position;
            CyAutoErr err = GetOffset(line, offset, out position);
            if (err.IsOk)
            {
                Editor.Caret.Offset = position;
            }
            return err;
        }

        public CyAutoErr GetCursorPosition(out int line, out int offset)
        {
            int caret = Editor.Caret.Offset;
            // The line comes from the view's current display line, and the offset is the caret
            // minus that line's start; a caret at 25 on a line starting at 20 gives offset 5.
            line = Editor.SelectedView.CurrentDisplayLine.DocumentLineIndex;
            offset = caret - Editor.Document.Lines[line].TextRange.StartOffset;
            return CyAutoErr.Ok;
        }

        protected CyAutoErr CheckLine(int line)
        {
            // Valid lines run from 0 to LineCount - 1.
            if (line < 0 || line >= LineCount)
            {
                return new CyAutoErr(new ArgumentOutOfRangeException("line", line, "The text has no such line."));
            }
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// The text offset of an offset in a line; the line's end is the last one it has.
        /// </summary>
        private CyAutoErr GetOffset(int line, int offset, out int position)
        {
            position = 0;
            CyAutoErr err = CheckLine(line);
            if (err.IsOk)
            {
                TextRange range = Editor.Document.Lines[line].TextRange;
                // The offset may equal the line length, which places it just after the last
                // character. For a line of length 10 starting at 40, offsets 0 to 10 give
                // positions 40 to 50, and 11 is refused.
                if (offset < 0 || offset > range.Length)
                {
                    // Returns early with position still 0.
                    return new CyAutoErr(new ArgumentOutOfRangeException("offset", offset, "The line has no such offset."));
                }
                position = range.StartOffset + offset;
            }
            return err;
        }
    }
}
