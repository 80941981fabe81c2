using System;
using System.Windows.Forms;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// An options page an extension provides: its control, a Dirty event on edits, and apply and
    /// reset.
    /// </summary>
    public interface ICyExtOptionControl_v1
    {
        event EventHandler Dirty;
        Control Control { get; }
        void OnApplyOk();
        void ResetToDefaults();
    }
}
