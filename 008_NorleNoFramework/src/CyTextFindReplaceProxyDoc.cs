using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework
{
    /// <summary>
    /// A source file that is not open, searched and changed on disk; its text is read as the
    /// editor reads it, with lines ending in '\n', and written back with its own line ends.
    /// </summary>
    public class CyTextFindReplaceProxyDoc : ICyFindReplaceDoc
    {
        private readonly NorleNoFramework m_framework;
        private readonly string m_fileName;

        // The file's selection never changes.
        public event EventHandler SelectionInfoChanged { add { } remove { } }

        public CyTextFindReplaceProxyDoc(NorleNoFramework framework, string fileName)
        {
            m_framework = framework;
            m_fileName = fileName;
        }

        public string Name
        {
            get { return m_fileName; }
        }

        public bool IsFile
        {
            get { return true; }
        }

        public bool IsReplaceSupported
        {
            get { return true; }
        }

        public bool HasAreaSelected
        {
            get { return false; }
        }

        /// <summary>
        /// The whole text; none for a file that cannot be read.
        /// </summary>
        public IEnumerable<CyFindReplaceBlock> GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
        {
            string text;
            try
            {
                text = File.ReadAllText(m_fileName).Replace("\r\n", "\n");
            }
            catch (IOException)
            {
                return new CyFindReplaceBlock[0];
            }
            catch (UnauthorizedAccessException)
            {
                return new CyFindReplaceBlock[0];
            }
            return new[] { new CyFindReplaceBlock(this, text, 0, text.Length) };
        }

        public CyErr Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
        {
            try
            {
                string raw = File.ReadAllText(m_fileName);
                string text = raw.Replace("\r\n", "\n");
                text = CyFindReplaceLocation.ReplaceIn(text, 0, text.Length, locations.Values.SelectMany(l => l).OrderBy(l => l.Offset), replacement);
                File.WriteAllText(m_fileName, raw.Contains("\r\n") ? text.Replace("\n", "\r\n") : text);
            }
            catch (IOException e)
            {
                return new CyErr(e);
            }
            catch (UnauthorizedAccessException e)
            {
                return new CyErr(e);
            }
            return CyErr.OK;
        }

        public CyRsltOrErr<IList<CyDocLoc>> GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
        {
            return new CyRsltOrErr<IList<CyDocLoc>>(block.GetDocLocs(m_fileName, startOffset, len));
        }

        /// <summary>
        /// Opens the file and selects the text from the first location to the last.
        /// </summary>
        public Rectangle DisplayResults(IList<CyDocLoc> docLocs)
        {
            m_framework.DocLocMgr.HandleDocLocs(docLocs.ToList(), true, true, (doc, locs) => doc.GoToLocRange(locs[0], locs[locs.Count - 1]));
            return Rectangle.Empty;
        }
    }
}
