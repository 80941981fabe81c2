/*
 * Marks an unsupported target as an SWV target by passing the channel, the name and the silicon id
 * straight to CyUnsupportedTarget.
 */
using System;
using System.Xml.Serialization;

namespace NorleNo.Common.Transport
{
    public class CyUnsupportedSwvTarget : CyUnsupportedTarget, ICySwvTarget
    {
        public CyUnsupportedSwvTarget(IBrinoVexChannel channel, string name, UInt32 siliconId)
            : base(channel, name, siliconId)
        {
        }
    }
}
