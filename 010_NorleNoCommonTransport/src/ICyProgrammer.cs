using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    #region Interface

    /// <summary>
    /// Runs one programming job and reports progress between MinProgress and MaxProgress.
    /// </summary>
    public interface ICyProgrammer
    {
        #region Properties

        // Minimum progress value.
        int MinProgress { get; }

        // Maximum progress value.
        int MaxProgress { get; }

        // Query whether the programming process has been started.
        bool IsProgramming { get; }

        #endregion

        // Event raised whenever the progress has changed.
        event EventHandler<CyProgramStatusEventArgs> StatusChanged;

        // Start the programming process.
        CyErr Start(ICyUsableTarget device, string file, CyProgrammingDoneCallback cb);
        // Abort the programming process.
        CyErr Abort();
    }

    #endregion
}
