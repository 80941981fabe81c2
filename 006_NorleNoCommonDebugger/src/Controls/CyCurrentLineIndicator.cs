using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;
using NorleNo.Framework.DocumentManager;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Marks the source line where the target stopped. There is at most one: Current, null
    /// while the target is not halted at a source line. Frame marks, in the same way, the line
    /// of the call stack frame selected last.
    /// </summary>
    public class CyCurrentLineIndicator : CyMarginIndicator, ICySpanIndicator
    {
        private static ImageList m_images;
        private bool m_frame;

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

        /// <summary>
        /// The indicator of the selected call stack frame's line, or null.
        /// </summary>
        internal static CyCurrentLineIndicator Frame { get; private set; }

        public CySpanIndicatorType Type
        {
            get { return m_frame ? CySpanIndicatorType.CurrentStackFrame : CySpanIndicatorType.CurrentLine; }
        }

        public Color ForeGround
        {
            get { return Colors.Foreground; }
        }

        public Color BackGround
        {
            get { return Colors.Background; }
        }

        private CyFontColor Colors
        {
            get { return m_frame ? CyApp.AquireSettings<CyIndicatorSettings>().CurrentStack : CyApp.AquireSettings<CyIndicatorSettings>().CurrentLine; }
        }

        /// <summary>
        /// Marks the line of the selected call stack frame in the document, in place of the line
        /// marked before; a null document takes the mark away.
        /// </summary>
        internal static void SetFrame(ICyMarginIndicatorDocument doc, string file, int line)
        {
            if (Frame != null && Frame.Document != null)
            {
                Frame.Document.RemoveIndicator(Frame);
            }
            Frame = doc == null ? null : new CyCurrentLineIndicator(file, line) { m_frame = true };
            if (Frame != null)
            {
                doc.AddIndicator(Frame);
            }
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
