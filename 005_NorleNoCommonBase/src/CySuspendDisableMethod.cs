/*
 * Tracks suspension under one fixed key in a private manager; Suspend returns an IDisposable
 * object, and IsSuspended asks the manager about that key.
 */
using System;

namespace NorleNo.Common.Base
{
    public class CySuspendDisableMethod
    {
        private const string KEY = "key";

        private readonly CySuspendDisableMethodMgr m_mgr = new CySuspendDisableMethodMgr(KEY);

        public bool IsSuspended
        {
            get { return m_mgr.IsSuspended(KEY); }
        }

        public IDisposable Suspend()
        {
            return new CySuspendObj<string, string>(m_mgr, KEY, "Suspend");
        }
    }
}
