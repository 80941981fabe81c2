/*
 * Holds three readonly values: an acquire key, a mode address and a mode key. The constructor is
 * private, so the only instances are the static presets, and callers pick one by reference. NONE
 * carries no key bytes.
 */
namespace NorleNo.Common.Transport
{
  public class CyPortAcquireData
  {
    #region Members

    public readonly byte[] AcquireKey;
    public readonly uint ModeAddr;
    public readonly byte[] ModeKey;

    #endregion

    #region Constructors

    /// <summary>
    /// The arrays are stored by reference, not copied.
    /// </summary>
    private CyPortAcquireData(byte[] acquireKey, uint modeAddr, byte[] modeKey)
    {
      AcquireKey = acquireKey;
      ModeAddr = modeAddr;
      ModeKey = modeKey;
    }

    #endregion

    #region Public Static Members

    public readonly static CyPortAcquireData PRIVONO3_DEBUG = new CyPortAcquireData(
      new byte[] { 0x00, 0x00, 0x00, 0x00 },
      0x50210,
      new byte[] { 0x00, 0x00, 0x00, 0x00 });

    public readonly static CyPortAcquireData PRIVONO5_ES2 = new CyPortAcquireData(
      new byte[] { 0x00, 0x00, 0x00, 0x00 },
      0x50210,
      new byte[] { 0x00, 0x00, 0x00, 0x00 });

    public readonly static CyPortAcquireData PRIVONO3_TEST = new CyPortAcquireData(
      new byte[] { 0x00, 0x00, 0x00, 0x00 },
      0x50210,
      new byte[] { 0x00, 0x00, 0x00, 0x00 });

    public readonly static CyPortAcquireData NONE = new CyPortAcquireData(new byte[] {}, 0x0, new byte[] {});

    #endregion
  }
}
