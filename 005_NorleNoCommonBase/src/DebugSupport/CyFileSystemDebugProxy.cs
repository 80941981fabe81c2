using System.IO;

namespace NorleNo.Common.Base.DebugSupport
{
    /// <summary>
    /// What the file system says about a path, for the debugger.
    /// </summary>
    internal sealed class CyFileSystemDebugProxy
    {
        private readonly CySysPath m_path;

        public CyFileSystemDebugProxy(CySysPath p)
        {
            m_path = p;
        }

        public bool FileExists { get { return File.Exists(m_path.ToString()); } }

        public bool DirectoryExists { get { return Directory.Exists(m_path.ToString()); } }

        public string FullPath { get { return Path.GetFullPath(m_path.ToString()); } }
    }
}
