/*
 * Holds an integer archive version. The archiver constructor reads nothing, so an instance built
 * that way keeps m_version at 0.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
  [CyTypeMapper()]
  [CySerializable(Version=1)]
  [Guid("42301AC3-6AB2-4509-B652-E33F33AFD2ED")]	
  public class CyArchiveVersion
  {
    private int m_version;

    public int Version
    {
      get { return m_version; }
    }

    public CyArchiveVersion(int version)
    {
      m_version = version;
    }

    protected CyArchiveVersion(CyArchiver ar)
    {
    }
  }
}
