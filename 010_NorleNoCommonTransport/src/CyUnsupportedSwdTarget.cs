namespace NorleNo.Common.Transport
{
    /// <summary>
    /// SWD target for silicon that is not supported; all behaviour comes from CyUnsupportedTarget.
    /// </summary>
    public class CyUnsupportedSwdTarget : CyUnsupportedTarget, ICySwdTarget
    {
        public CyUnsupportedSwdTarget(IBrinoVexChannel channel, string name, uint siliconId)
            : base(channel, name, siliconId)
        {
        }
    }
}
