/*
 * Wraps one suspension of a key in a disposable object: the constructor calls the manager's
 * Suspend with the key and source, and Dispose calls Resume with the same pair.
 */
using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Holds one suspension of a key of a suspend manager; disposing it resumes.
    /// </summary>
    internal sealed class CySuspendObj<Tkey, Tstate> : IDisposable
    {
        private readonly CySuspendMgr<Tkey, Tstate> m_mgr;
        private readonly Tkey m_key;
        private readonly string m_source;
        private bool m_disposed;

        public CySuspendObj(CySuspendMgr<Tkey, Tstate> mgr, Tkey key, string source)
        {
            m_mgr = mgr;
            m_key = key;
            m_source = source;
            m_mgr.Suspend(key, source);
        }

        public void Dispose()
        {
            if (!m_disposed)
            {
                // Set before Resume so a second Dispose does not resume twice.
                m_disposed = true;
                m_mgr.Resume(m_key, m_source);
            }
        }
    }
}
