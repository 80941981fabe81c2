using System;
using NorleNo.Common.Transport;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Generic HAL target for I2C interface
    /// </summary>
    public class CyI2cBus : CyGenericBus, ICyI2cTarget
    {
        #region Properties

        /// <summary>
        /// The name and description come from resources so they can be localized.
        /// </summary>
        public override String DisplayName { get { return resource.I2cBusName; } }
        public override String Description { get { return resource.I2cBusDesc; } }

        #endregion

        /// <summary>
        /// Constructor for CyI2cBus.
        /// </summary>
        /// <param name="channel"></param>
        public CyI2cBus(ICyI2cChannel channel) : base(channel) { }
    }
}
