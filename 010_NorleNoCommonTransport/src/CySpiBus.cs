/*
 * Presents an SPI channel as a generic bus whose display name and description come from the
 * resource strings SpiBusName and SpiBusDesc; everything else is inherited from CyGenericBus.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace NorleNo.Common.Transport
{
    public class CySpiBus : CyGenericBus, ICySpiTarget
    {
        public override string DisplayName
        {
            get { return resource.SpiBusName; }
        }

        public override string Description
        {
            get { return resource.SpiBusDesc; }
        }

        public CySpiBus(ICySpiChannel channel)
            : base(channel)
        {
        }
    }
}
