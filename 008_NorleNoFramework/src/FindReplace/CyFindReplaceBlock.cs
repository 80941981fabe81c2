using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// A stretch of a document's text that a search runs over: the document's whole text (lines
    /// end in '\n') and the start and length of the stretch in it.
    /// </summary>
    public class CyFindReplaceBlock
    {
        public CyFindReplaceBlock(ICyFindReplaceDoc document, string text, int startOffset, int length)
        {
            Document = document;
            Text = text;
            StartOffset = startOffset;
            Length = length;
        }

        public ICyFindReplaceDoc Document { get; private set; }

        public string Text { get; private set; }

        public int StartOffset { get; private set; }

        public int Length { get; private set; }

        /// <summary>
        /// The line (from 1) of an offset in the text.
        /// </summary>
        public int GetLine(int offset)
        {
            int line = 1;
            for (int i = 0; i < offset; i++)
            {
                if (Text[i] == '\n')
                {
                    line++;
                }
            }
            return line;
        }

        /// <summary>
        /// The text of the line that holds an offset.
        /// </summary>
        public string GetLineText(int offset)
        {
            int start = offset > 0 ? Text.LastIndexOf('\n', offset - 1) + 1 : 0;
            int end = Text.IndexOf('\n', offset);
            return Text.Substring(start, (end < 0 ? Text.Length : end) - start);
        }

        /// <summary>
        /// The "line,column" locations (both from 1) of the start and the end of a stretch of the
        /// text, in the file <paramref name="fileName"/>.
        /// </summary>
        public IList<CyDocLoc> GetDocLocs(string fileName, int offset, int length)
        {
            return new List<CyDocLoc> { GetDocLoc(fileName, offset), GetDocLoc(fileName, offset + length) };
        }

        private CyDocLoc GetDocLoc(string fileName, int offset)
        {
            int line = GetLine(offset);
            int column = offset - (offset > 0 ? Text.LastIndexOf('\n', offset - 1) + 1 : 0) + 1;
            return new CyDocLoc(fileName, line + "," + column, "line " + line + ", column " + column);
        }
    }
}
