/*
 * An unsupported-target type that also implements ICyI2cTarget, passing channel, name and silicon
 * ID to its base.
 */
namespace NorleNo.Common.Transport
{
    public class CyUnsupportedI2cTarget : CyUnsupportedTarget, ICyI2cTarget
    {
        public CyUnsupportedI2cTarget(IBrinoVexChannel channel, string name, uint siliconId) :
            base(channel, name, siliconId)
        {
        }
    }
}
