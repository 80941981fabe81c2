using System;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A started child process that a process group can stop.
    /// </summary>
    public class CySpawner
    {
        private readonly Process m_process;

        public CySpawner(Process process)
        {
            m_process = process;
        }

        /// <summary>
        /// Stops the process if it is still running.
        /// </summary>
        public void Kill()
        {
            try
            {
                if (!m_process.HasExited)
                {
                    m_process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
                // Never started or already gone.
            }
        }
    }
}
