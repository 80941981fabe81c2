using System;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A temporary file or directory that is removed on Dispose (closing its stream first).
    /// </summary>
    public class CyTempPath : IDisposable
    {
        private readonly string m_path;
        private FileStream m_stream;

        public CyTempPath(string path) : this(path, null)
        {
        }

        public CyTempPath(string path, FileStream stream)
        {
            m_path = path;
            m_stream = stream;
        }

        public void Dispose()
        {
            if (m_stream != null)
            {
                m_stream.Dispose();
                m_stream = null;
            }
            try
            {
                if (Directory.Exists(m_path))
                {
                    Directory.Delete(m_path, true);
                }
                else if (File.Exists(m_path))
                {
                    File.Delete(m_path);
                }
            }
            catch (IOException)
            {
                // Still in use by someone else: left for the system's temp cleanup.
            }
        }
    }
}
