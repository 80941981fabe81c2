/*
 * Carries the new and the old mode name of a mode change, both set once by the constructor.
 */
using System;

namespace NorleNo.Framework
{
    public class CyModeChangedEventArgs : EventArgs
    {
        public CyModeChangedEventArgs(string newMode, string oldMode)
        {
            NewMode = newMode;
            OldMode = oldMode;
        }

        public string NewMode { get; private set; }
        public string OldMode { get; private set; }
    }
}
