/*
 * Target with Initialize, UnInitialize and Startup calls, a long Handle, and a settable CanUse
 * flag.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public interface ICyUsableTarget : IBrinoVexTarget
    {
        #region Methods

        CyErr Initialize(long handle);

        CyErr UnInitialize();

        CyErr Startup();

        #endregion

        #region Properties
        long Handle { get; }

        bool CanUse { get; set; }

        #endregion
    }
}
