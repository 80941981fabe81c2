/*
 * Describes a target with display text, a serialized form and a silicon ID, plus a reference back
 * to its IBrinoVexChannel.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public interface IBrinoVexTarget 
    {
        #region Properties

        string DisplayName { get; }

        string Description { get; }

        string Serialize { get; }

        IBrinoVexChannel Channel { get; }

        uint SiliconID { get; }

        #endregion
    }

}
