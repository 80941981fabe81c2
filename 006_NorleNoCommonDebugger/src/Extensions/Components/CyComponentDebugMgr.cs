using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Extensions.Components
{
    /// <summary>
    /// Keeps the debug windows of the design's components. No part describes a component's
    /// debug window, so there are none: no saved window key is one of them, and selecting
    /// windows tells the user so.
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

        /// <summary>
        /// True when the tool window key is one of a component's debug window.
        /// </summary>
        public bool IsComponentWindow(string key)
        {
            return false;
        }

        /// <summary>
        /// Opens the component debug window of the key; see IsComponentWindow.
        /// </summary>
        public void OpenWindow(string key)
        {
        }

        void ICyComponentDebugAPI.SelectComponentWindows(IEnumerable<string> windows)
        {
            m_msgMgr.WriteLine("The design has no components with debug windows.");
        }

        public void Dispose()
        {
        }
    }
}
