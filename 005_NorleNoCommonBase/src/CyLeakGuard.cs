using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Guards a region against memory growth: on Dispose the managed heap, after a full
    /// collection, must not have grown by more than the limit since construction.
    /// </summary>
    internal sealed class CyLeakGuard : IDisposable
    {
        private readonly long m_limitBytes;
        private readonly long m_startBytes;

        public CyLeakGuard(long limitInMB)
        {
            m_limitBytes = limitInMB * 1024 * 1024;
            m_startBytes = GC.GetTotalMemory(true);
        }

        public void Dispose()
        {
            long growth = GC.GetTotalMemory(true) - m_startBytes;
            Debug.Assert(growth <= m_limitBytes,
                string.Format("Memory grew by {0} bytes in a guarded region (limit {1}).", growth, m_limitBytes));
        }
    }
}
