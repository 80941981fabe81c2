using System;
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The selected debug target changed from OldTarget to NewTarget (either may be null).
    /// </summary>
    public class CyTargetChangedEventArgs : EventArgs
    {
        public CyTargetChangedEventArgs(ICySupportedTarget newTarget, ICySupportedTarget oldTarget)
        {
            NewTarget = newTarget;
            OldTarget = oldTarget;
        }

        public ICySupportedTarget NewTarget { get; private set; }

        public ICySupportedTarget OldTarget { get; private set; }
    }
}
