using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;
using NorleNo.JalneMex;

// The views' tests read the rows they show.
[assembly: InternalsVisibleTo("NorleNo.Common.Debugger.Tests")]
[assembly: InternalsVisibleTo("NorleNo.Common.Debugger.ARM.Tests")]

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Base of the debugger views: shows the session's state through the back end and is filled
    /// again whenever the debug state or the target's memory changes. While the target is not
    /// halted the view shows nothing and is greyed. Integers are shown in the radix of the
    /// preference, again when it changes, and members of a struct or array as child rows.
    /// </summary>
    public abstract class CyDebugView : UserControl
    {
        protected readonly CyBackendWrapper m_backendWrapper;
        private readonly ICyRadixPreference m_radixPreference;

        protected CyDebugView(CyBackendWrapper backendWrapper)
        {
            m_backendWrapper = backendWrapper;
            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
            m_backendWrapper.OnMemoryChanged += HandleMemoryChanged;
            m_radixPreference = CyApp.AquireSettings<GarneZaSettings>();
            m_radixPreference.PropertyChanged += HandlePreferenceChanged;
        }

        /// <summary>
        /// The value in the preferred radix where it is an integer of the type.
        /// </summary>
        protected string Format(string value, string type)
        {
            return CyRadixConverter.FormatValue(value, type, m_radixPreference.DefaultRadix);
        }

        /// <summary>
        /// The members of the value, and theirs, as rows of name, value and type, each name
        /// indented by its depth.
        /// </summary>
        protected IEnumerable<string[]> ChildRows(CyVariableValue value, string indent)
        {
            foreach (CyVariableValue child in value.Children)
            {
                yield return new string[] { indent + child.Name, Format(child.Value, child.Type), child.Type };
                foreach (string[] row in ChildRows(child, indent + "    "))
                {
                    yield return row;
                }
            }
        }

        /// <summary>
        /// True while the target is halted, so its state can be read.
        /// </summary>
        protected bool IsHalted
        {
            get { return m_backendWrapper.RunStatus == CyAutoDbgRunState.HALTED; }
        }

        /// <summary>
        /// Fills the view from the halted target, or empties it.
        /// </summary>
        protected abstract void RefreshView(bool halted);

        /// <summary>
        /// Fills the view now, on the UI thread; a view not shown yet is filled when it is.
        /// </summary>
        protected void UpdateView()
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new MethodInvoker(UpdateView));
                return;
            }
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            bool halted = IsHalted;
            ForeColor = halted ? SystemColors.WindowText : SystemColors.GrayText;
            RefreshView(halted);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            UpdateView();
        }

        private void HandleDebugStateChanged(object sender, CyDebugStateEventArgs e)
        {
            UpdateView();
        }

        private void HandleMemoryChanged(object sender, CyChangedMemoryEventArgs e)
        {
            UpdateView();
        }

        private void HandlePreferenceChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateView();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
                m_backendWrapper.OnMemoryChanged -= HandleMemoryChanged;
                m_radixPreference.PropertyChanged -= HandlePreferenceChanged;
            }
            base.Dispose(disposing);
        }
    }
}
