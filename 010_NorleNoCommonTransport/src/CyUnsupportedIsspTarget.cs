namespace NorleNo.Common.Transport
{
    /// <summary>
    /// ISSP target for silicon that is not supported; all behaviour comes from CyUnsupportedTarget.
    /// </summary>
    public class CyUnsupportedIsspTarget : CyUnsupportedTarget, ICyIsspTarget
    {
        public CyUnsupportedIsspTarget(IBrinoVexChannel channel, string name, uint siliconId)
            : base(channel, name, siliconId)
        {
        }
    }
}
