/*
 * Lets automation run to the current line of a text document, or move the next instruction to it,
 * in a debug session. Both actions share one guard: it requires the document to have a file name
 * and the provider to report the debugger ready. It then passes the file name and current line to
 * the provider and converts the provider's CyErr into an automation error.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of a text document's debugging actions: they act on its caret line in a
    /// halted session, through the debugger's provider.
    /// </summary>
    public class CyAutoDbgClient : ICyAutoDbgClient
    {
        private readonly CyTextDocument m_document;
        private readonly IGarneZaProvider m_provider;

        public CyAutoDbgClient(CyTextDocument document, IGarneZaProvider provider)
        {
            m_document = document;
            m_provider = provider;
        }

        public CyAutoErr RunToCursor()
        {
            return AtCaretLine(m_provider.RunToInstruction);
        }

        public CyAutoErr SetNextInstruction()
        {
            return AtCaretLine(m_provider.SetNextInstruction);
        }

        /// <summary>
        /// The checks run in this order, so a document without a file is reported even when no
        /// session exists; neither failure calls the provider.
        /// </summary>
        private CyAutoErr AtCaretLine(Func<string, int, CyErr> action)
        {
            if (m_document.CanonicalName == null)
            {
                return new CyAutoErr(new InvalidOperationException("The document has no file yet."));
            }
            if (!m_provider.DebuggerReady)
            {
                return new CyAutoErr(new InvalidOperationException("No debug session is halted."));
            }
            // CurrentLine is passed unchanged to the provider's method.
            return CyAutoFwkDocMgr.ToAutoErr(action(m_document.CanonicalName, m_document.CurrentLine));
        }
    }
}
