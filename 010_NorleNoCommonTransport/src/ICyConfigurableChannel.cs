using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Channel whose protocol settings are set by name, given as text.
    /// </summary>
    public interface ICyConfigurableChannel
    {
        /// <summary>
        /// Sets the parameters
        /// </summary>
        /// <param name="parameters">The params to set indexed by name of the parameter</param>
        /// <returns>Error information.</returns>
        CyErr SetParameters(IDictionary<string, string> parameters);

        /// <summary>
        /// Sets an indiviudal parameter.
        /// </summary>
        /// <param name="protocol">The name of the protocol</param>
        /// <param name="setting">The name of the setting to set.</param>
        /// <param name="value">The value to set it to.</param>
        /// <returns>Error information.</returns>
        CyErr SetParameter(string protocol, string setting, string value);
    }
}
