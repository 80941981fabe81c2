/*
 * Declares the callback type that reports a programming result as a CyErr.
 */
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    public delegate void CyProgrammingDoneCallback(NorleNo.Common.Base.CyErr err);
}
