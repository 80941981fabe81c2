using System;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of the debugger's editor actions: they act on the caret line of the
    /// active document in a halted session, through the debugger's provider.
    /// </summary>
    public class CyAutoDbgClient : ICyAutoDbgClient
    {
        private readonly NorleNoFramework m_framework;
        private readonly IGarneZaProvider m_provider;

        public CyAutoDbgClient(NorleNoFramework framework, IGarneZaProvider provider)
        {
            m_framework = framework;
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

        private CyAutoErr AtCaretLine(Func<string, int, CyErr> action)
        {
            CyTextDocument doc = m_framework.DocumentManager.GetSelectedDocument() as CyTextDocument;
            if (doc == null || doc.CanonicalName == null)
            {
                return new CyAutoErr(new InvalidOperationException("No source file is the active document."));
            }
            if (!m_provider.DebuggerReady)
            {
                return new CyAutoErr(new InvalidOperationException("No debug session is halted."));
            }
            return CyAutoFwkDocMgr.ToAutoErr(action(doc.CanonicalName, doc.CurrentLine));
        }
    }
}
