namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// Abstracts access to members affected by sleep mode behavior of on-chip debugger.
    /// </summary>
    public interface ICySleepModeDebuggableTarget
    {
        /// <summary>
        /// Notification if the target is in sleep mode.
        /// </summary>
        bool IsSleeping { get; }
    }
}
