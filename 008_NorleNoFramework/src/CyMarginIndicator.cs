using System.Drawing;
using System.IO;

namespace NorleNo.Framework
{
    /// <summary>
    /// Base of the indicators that a plug-in shows in a document's margin at one line. The
    /// document is named by its persistent (file) name and its canonical anchor (folder).
    /// </summary>
    public abstract class CyMarginIndicator : ICyMarginIndicator
    {
        protected CyMarginIndicator(int line)
        {
            LineNumber = line;
        }

        public int LineNumber { get; set; }

        public string PersistentName { get; set; }

        public string CanonicalAnchor { get; set; }

        /// <summary>
        /// The anchor and the persistent name joined, e.g. "C:\proj" and "main.c" give "C:\proj\main.c".
        /// </summary>
        public string CanonicalDocName
        {
            get { return PersistentName == null ? null : Path.Combine(CanonicalAnchor ?? string.Empty, PersistentName); }
        }

        public abstract int Precedence { get; }

        public ICyMarginIndicatorDocument Document { get; set; }

        /// <summary>
        /// Data the document keeps with the indicator.
        /// </summary>
        public object DocumentData { get; set; }

        public virtual bool HasGlyph
        {
            get { return true; }
        }

        public abstract Image GetDisplayImage();
    }
}
