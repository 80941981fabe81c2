/*
 * Disposable status bar section that supplies panels, raises Updated, and is told when it is shown
 * or hidden.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework {
    public interface ICyStatusBarSection : IDisposable {
        event EventHandler Updated;
        IEnumerable<StatusBarPanel> Panels { get; }
        void Displayed();
        void Hidden();
    }
}
