/*
 * Carries a programming status message together with a progress value and a progress delta, held
 * in readonly fields for event handlers.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyProgramStatusEventArgs : EventArgs
    {
        public readonly string Status;
        public readonly int Progress;
        public readonly int DeltaProgress;

        public CyProgramStatusEventArgs(string status, int progress, int deltaProgress)
        {
            Status = status;
            Progress = progress;
            DeltaProgress = deltaProgress;
        }
    }
}
