using System;

namespace NorleNo.Common.Debugger.GDB
{
    /// <summary>
    /// An MI record (e.g. the *stopped notice) handed to the handlers of a back-end event.
    /// </summary>
    public class CyMiRecordEventArgs : EventArgs
    {
        public CyMiRecordEventArgs(CyMiRecord record)
        {
            Record = record;
        }

        public CyMiRecord Record { get; private set; }
    }
}
