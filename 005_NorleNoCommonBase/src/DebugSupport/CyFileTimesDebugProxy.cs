/*
 * Exposes a path's creation, last-write and last-access times to the debugger, each read from the
 * file system again whenever a property is shown, and given in local time.
 */
using System;
using System.IO;

namespace NorleNo.Common.Base.DebugSupport
{
    /// <summary>
    /// The file times of a path, for the debugger.
    /// </summary>
    internal sealed class CyFileTimesDebugProxy
    {
        private readonly CySysPath m_path;

        public CyFileTimesDebugProxy(CySysPath p)
        {
            m_path = p;
        }

        public DateTime Created { get { return File.GetCreationTime(m_path.ToString()); } }

        public DateTime LastWritten { get { return File.GetLastWriteTime(m_path.ToString()); } }

        public DateTime LastAccessed { get { return File.GetLastAccessTime(m_path.ToString()); } }
    }
}
