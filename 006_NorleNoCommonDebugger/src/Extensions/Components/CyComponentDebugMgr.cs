using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Extensions.Components
{
    /// <summary>
    /// Keeps the debug windows of the design's components.
    /// </summary>
    public class CyComponentDebugMgr : ICyComponentDebugAPI, IDisposable
    {
        private readonly CyBackendWrapper m_backendWrapper;
        private readonly NorleNoFramework m_framework;
        private readonly CyStsMsgMgr m_msgMgr;

        public CyComponentDebugMgr(CyBackendWrapper backendWrapper, NorleNoFramework framework, CyStsMsgMgr msgMgr)
        {
            m_backendWrapper = backendWrapper;
            m_framework = framework;
            m_msgMgr = msgMgr;
        }

        public bool IsComponentWindow(string key)
        {
            return false;
        }

        public void OpenWindow(string key)
        {
        }

        void ICyComponentDebugAPI.SelectComponentWindows(IEnumerable<string> windows)
        {
        }

        public void Dispose()
        {
        }
    }
}
