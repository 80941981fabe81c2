/*
 * Carries the document a document change refers to, set once by the constructor.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public class CyDocumentChangedEventArgs : EventArgs
    {
        public CyDocumentChangedEventArgs(ICyDocument document)
        {
            Document = document;
        }

        public ICyDocument Document { get; private set; }
    }
}
