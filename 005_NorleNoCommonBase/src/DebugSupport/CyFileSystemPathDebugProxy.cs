/*
 * Groups three debugger proxies built from one CySysPath, exposing its name, file-system and time
 * views as read-only fields.
 */
namespace NorleNo.Common.Base.DebugSupport
{
  internal sealed class CyFileSystemPathDebugProxy
  {
    public readonly CyFileNameDebugProxy Name;
    public readonly CyFileSystemDebugProxy FileSystem;
    public readonly CyFileTimesDebugProxy Time;
    
    public CyFileSystemPathDebugProxy(CySysPath p)
    {
      this.Name = new CyFileNameDebugProxy(p);
      this.FileSystem = new CyFileSystemDebugProxy(p);
      this.Time = new CyFileTimesDebugProxy(p);
    }
  }
}
