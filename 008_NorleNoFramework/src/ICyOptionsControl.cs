/*
 * Options page contract: the hosted control raises Dirty on edits and can commit or reset, and the
 * live variant can also cancel.
 */
using System;
using System.Windows.Forms;

namespace NorleNo.Framework {
    public interface ICyOptionsControl {
        event EventHandler Dirty;
        Control Control { get; }
        void OnApplyOk();
        void ResetToDefaults();
    }

    public interface ICyLiveOptionsControl : ICyOptionsControl {
        void OnApplyCancel();
    }
}
