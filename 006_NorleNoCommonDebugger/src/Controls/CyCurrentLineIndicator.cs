using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;
using NorleNo.Framework.DocumentManager;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Marks the source line where the target stopped. There is at most one: Current, null
    /// while the target is not halted at a source line.
    /// </summary>
    public class CyCurrentLineIndicator : CyMarginIndicator, ICySpanIndicator
    {
        private static ImageList m_images;

        public CyCurrentLineIndicator(string fullname, int lineNumber)
            : base(lineNumber)
        {
            PersistentName = Path.GetFileName(fullname);
            CanonicalAnchor = Path.GetDirectoryName(fullname);
        }

        /// <summary>
        /// The indicator of the line the target stopped at, or null.
        /// </summary>
        internal static CyCurrentLineIndicator Current { get; set; }

        public CySpanIndicatorType Type
        {
            get { return CySpanIndicatorType.CurrentLine; }
        }

        public Color ForeGround
        {
            get { return CyApp.AquireSettings<CyIndicatorSettings>().CurrentLine.Foreground; }
        }

        public Color BackGround
        {
            get { return CyApp.AquireSettings<CyIndicatorSettings>().CurrentLine.Background; }
        }

        /// <summary>
        /// Above the breakpoints, so the arrow shows on a line that has a breakpoint too.
        /// </summary>
        public override int Precedence
        {
            get { return Int32.MaxValue - 2; }
        }

        public override Image GetDisplayImage()
        {
            if (m_images == null)
            {
                m_images = new ImageList();
                m_images.Images.AddStrip(GarneZaImage.CurrentLine.ImageList);
            }
            return m_images.Images[GarneZaImage.CurrentLine.Index];
        }

        /// <summary>
        /// Opens the source file at the line where the target stopped; does nothing while there
        /// is none.
        /// </summary>
        public static void GoToIndicator(CyDocumentManager docMgr)
        {
            CyCurrentLineIndicator current = Current;
            if (current != null)
            {
                ShowLine(docMgr, current.CanonicalDocName, current.LineNumber);
            }
        }

        /// <summary>
        /// Opens the file, if it is not open, and moves its editor to the line.
        /// </summary>
        internal static CyErr ShowLine(CyDocumentManager docMgr, string file, int line)
        {
            CyErr err;
            ICyLocDocument doc = docMgr.OpenFile(file, out err) as ICyLocDocument;
            if (doc != null)
            {
                doc.GoToLocs(new List<CyDocLoc> { CreateDocLoc(file, line) });
            }
            return err;
        }

        /// <summary>
        /// The location of a line (from 1) of the file.
        /// </summary>
        internal static CyDocLoc CreateDocLoc(string file, int line)
        {
            return new CyDocLoc(file, line.ToString(), String.Format("line {0}", line));
        }
    }
}
