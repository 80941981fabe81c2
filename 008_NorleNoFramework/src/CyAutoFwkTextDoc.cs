/*
 * Adds file actions and editing to the read-only text operations of a text document. File actions
 * go to the CyTextDocument. Every edit runs through Edit, which refuses any change while the
 * editor is read-only. Line-wise actions such as indenting, commenting and tabifying send each
 * affected line's text through a function in ChangeSelectedLines. That method joins the results
 * and writes them over those whole lines, leaving them selected. Four spaces stand for one tab
 * when tabifying, untabifying and unindenting.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of a text document. The program holds no schematic, symbol or
    /// design-wide resource documents, so a document is never one of those.
    /// </summary>
    public class CyAutoFwkTextDoc : CyAutoFwkReadOnlyTextDoc, ICyAutoFwkTextDoc
    {
        /// <summary>
        /// Four spaces, the width that one tab stands for in the tab and indent conversions.
        /// </summary>
        private const string Tab = "    ";
        /// <summary>
        /// Prefix that commenting adds and uncommenting removes.
        /// </summary>
        private const string LineComment = "//";
        private readonly CyTextDocument m_document;

        public CyAutoFwkTextDoc(CyTextDocument document)
        {
            m_document = document;
        }

        protected override SyntaxEditor Editor
        {
            get { return m_document.Editor; }
        }

        #region ICyAutoFwkDoc

        public string FileName
        {
            get { return m_document.CanonicalName; }
        }

        /// <summary>
        /// The document is written as UTF-8 without a byte order mark.
        /// </summary>
        public Encoding FileEncoding
        {
            // A new encoding object is created on every read.
            get { return new UTF8Encoding(false); }
        }

        public CyAutoErr Save()
        {
            // Without a file there is no name to save under.
            if (FileName == null)
            {
                return new CyAutoErr(new InvalidOperationException("The document has no file yet: save it with SaveAs."));
            }
            // Saves through SaveAs, using the document's current save-as information.
            return m_document.SaveAs(m_document.GetSaveAsInfo());
        }

        public CyAutoErr SaveAs(string fileName)
        {
            // The save-as information is built from the given name.
            return m_document.SaveAs(m_document.GetSaveAsInfo(fileName));
        }

        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            return m_document.SaveAs(info);
        }

        public CyAutoErr Activate()
        {
            m_document.ShowDoc(true);
            return CyAutoErr.Ok;
        }

        public CyAutoErr Print(CyAutoFwkDocPrintInfo info)
        {
            // Always refused.
            return new CyAutoErr(new NotSupportedException("The program does not print documents."));
        }

        public CyAutoErr CopyFullPathToClipboard()
        {
            if (FileName == null)
            {
                return new CyAutoErr(new InvalidOperationException("The document has no file yet."));
            }
            Clipboard.SetText(FileName);
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// These kind checks are constant: the document reports itself as text and returns itself,
        /// and every other kind reports false and returns null.
        /// </summary>
        public bool IsTextDocument
        {
            get { return true; }
        }

        public ICyAutoFwkTextDoc AsTextDocument
        {
            get { return this; }
        }

        public bool IsSchematicDocument
        {
            get { return false; }
        }

        public ICyAutoGdeSchematicDoc AsSchematicDocument
        {
            get { return null; }
        }

        public bool IsSchematicMacroDocument
        {
            get { return false; }
        }

        public ICyAutoGdeSchematicMacroDoc AsSchematicMacroDocument
        {
            get { return null; }
        }

        public bool IsSymbolDocument
        {
            get { return false; }
        }

        public ICyAutoGdeSymbolDoc AsSymbolDocument
        {
            get { return null; }
        }

        public bool IsDwrDocument
        {
            get { return false; }
        }

        public ICyAutoDwrDoc AsDwrDocument
        {
            get { return null; }
        }

        public CyAutoErr Close()
        {
            // Closes without checking whether the editor is read-only, and always returns Ok.
            m_document.CloseDoc();
            return CyAutoErr.Ok;
        }

        #endregion

        #region ICyAutoFwkTextDoc

        public CyAutoErr CutSelectedTextToClipboard()
        {
            return Edit(() => Editor.Cut());
        }

        public CyAutoErr PasteFromClipboard()
        {
            return Edit(() => Editor.Paste());
        }

        public CyAutoErr InsertTextAtCursor(string text)
        {
            return Edit(delegate
            {
                // Collapses any selection to an empty one at the caret, so the text is inserted
                // and nothing selected is replaced.
                Editor.Select(Editor.Caret.Offset, 0);
                Editor.SelectedText = text;
            });
        }

        /// <summary>
        /// Deletes the selected text, or with nothing selected the character after the cursor.
        /// </summary>
        public CyAutoErr DeleteText()
        {
            return Edit(m_document.DeleteText);
        }

        public CyAutoErr Undo()
        {
            return Edit(() => Editor.Undo());
        }

        public CyAutoErr Redo()
        {
            return Edit(() => Editor.Redo());
        }

        /// <summary>
        /// Turns each run of four spaces leading a selected line into a tab.
        /// </summary>
        public CyAutoErr TabifySelectedText()
        {
            return ChangeSelectedLines(delegate(string line)
            {
                // The indent is the run of spaces and tabs that leads the line.
                string indent = line.Substring(0, line.Length - line.TrimStart(' ', '\t').Length);
                // Tabs are first expanded to four spaces, then every four spaces become a tab, and
                // leftover spaces stay. Two spaces, a tab and two spaces give eight spaces, so two
                // tabs; six spaces give a tab and two spaces.
                return indent.Replace("\t", Tab).Replace(Tab, "\t") + line.Substring(indent.Length);
            });
        }

        public CyAutoErr UnTabifySelectedText()
        {
            return ChangeSelectedLines(delegate(string line)
            {
                string indent = line.Substring(0, line.Length - line.TrimStart(' ', '\t').Length);
                // Only tabs in the leading indent expand, and tabs later in the line stay as they
                // are.
                return indent.Replace("\t", Tab) + line.Substring(indent.Length);
            });
        }

        public CyAutoErr MakeSelectedTextUppercase()
        {
            // The invariant culture keeps case mapping the same whatever the user's culture, and
            // the changed text stays selected.
            return Edit(() => ReplaceSelection(Editor.SelectedText.ToUpperInvariant()));
        }

        public CyAutoErr MakeSelectedTextLowercase()
        {
            return Edit(() => ReplaceSelection(Editor.SelectedText.ToLowerInvariant()));
        }

        public CyAutoErr CommentSelectedText()
        {
            // The prefix goes at column 0, in front of any indent, and blank lines get it too.
            return ChangeSelectedLines(line => LineComment + line);
        }

        public CyAutoErr UncommentSelectedText()
        {
            return ChangeSelectedLines(delegate(string line)
            {
                // start is the length of the leading whitespace. The prefix is removed only when
                // it comes straight after that whitespace: "  //x" becomes "  x", while "x // y"
                // stays unchanged.
                int start = line.Length - line.TrimStart().Length;
                return string.CompareOrdinal(line, start, LineComment, 0, LineComment.Length) == 0 ? line.Remove(start, LineComment.Length) : line;
            });
        }

        public CyAutoErr IncreaseLineIndent()
        {
            return ChangeSelectedLines(line => "\t" + line);
        }

        public CyAutoErr DecreaseLineIndent()
        {
            return ChangeSelectedLines(delegate(string line)
            {
                // A leading tab is removed if there is one; otherwise up to four leading spaces
                // go, so six spaces lose four and two spaces lose both.
                if (line.StartsWith("\t"))
                {
                    return line.Substring(1);
                }
                int spaces = line.Length - line.TrimStart(' ').Length;
                return line.Substring(Math.Min(spaces, Tab.Length));
            });
        }

        #endregion

        /// <summary>
        /// Runs an edit unless the document is read-only.
        /// </summary>
        private CyAutoErr Edit(Action edit)
        {
            // Checked before running the edit, so a read-only editor is never changed.
            if (Editor.ReadOnly)
            {
                return new CyAutoErr(new InvalidOperationException("The document is read-only."));
            }
            edit();
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// Replaces the selected text, which stays selected.
        /// </summary>
        private void ReplaceSelection(string text)
        {
            // The start is kept so the new text, whatever its length, can be selected from the
            // same place.
            int start = Editor.SelectionStart;
            Editor.SelectedText = text;
            Editor.Select(start, text.Length);
        }

        /// <summary>
        /// Changes each line that has a selected character, or the caret's line, then selects those
        /// lines. A selection over several lines that ends at a line's start ends on the line before.
        /// </summary>
        private CyAutoErr ChangeSelectedLines(Func<string, string> change)
        {
            return Edit(delegate
            {
                DocumentLineCollection lines = Editor.Document.Lines;
                // end is the offset just past the selection.
                int end = Editor.SelectionStart + Editor.SelectionLength;
                int first = Editor.GetLineFromCharIndex(Editor.SelectionStart);
                int last = Editor.GetLineFromCharIndex(end);
                if (last > first && lines[last].TextRange.StartOffset == end)
                {
                    last--;
                }
                int start = lines[first].TextRange.StartOffset;
                // Widens the selection to whole lines, from the first line's start to the last
                // line's end offset.
                Editor.Select(start, lines[last].TextRange.EndOffset - start);
                // Every line's text is read before the replacement and the results are joined with
                // a line feed, so the new block uses line feeds as breaks; ReplaceSelection then
                // selects it.
                ReplaceSelection(string.Join("\n", Enumerable.Range(first, last - first + 1).Select(i => change(lines[i].Text))));
            });
        }
    }
}
