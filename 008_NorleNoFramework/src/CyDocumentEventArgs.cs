using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// A document of the document manager, named by its canonical name.
    /// </summary>
    public class CyDocumentEventArgs : EventArgs
    {
        public CyDocumentEventArgs(string canonicalName)
        {
            CanonicalName = canonicalName;
        }

        public string CanonicalName { get; private set; }
    }
}
