// Stand-in for the UI library's tab strip, built on a WinForms TabControl: tab selection,
// next/previous, optional validation of the page being left, and renderer objects.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.TabStrip
{
    public enum TabStripTabOverflowStyle { None, ScrollButtons, SelectList }

    public class TabStrip : TabControl
    {
        public TabStripTabOverflowStyle TabOverflowStyle { get; set; }
        public TabStripRenderer Renderer { get; set; }

        /// <summary>
        /// When set, the page being left must validate before another page is selected.
        /// </summary>
        public bool PageValidationEnabled { get; set; }

        public void SelectNext()
        {
            if (TabCount > 0)
            {
                SelectedIndex = (SelectedIndex + 1) % TabCount;
            }
        }

        public void SelectPrevious()
        {
            if (TabCount > 0)
            {
                SelectedIndex = (SelectedIndex - 1 + TabCount) % TabCount;
            }
        }

        protected override void OnDeselecting(TabControlCancelEventArgs e)
        {
            Form form = FindForm();
            if (PageValidationEnabled && form != null && !form.Validate())
            {
                e.Cancel = true;
            }
            base.OnDeselecting(e);
        }
    }

    public class TabStripRenderer : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class VisualStudio2005DocumentWindowTabStripRenderer : TabStripRenderer
    {
    }

    public class VisualStudio2005ToolWindowTabStripRenderer : TabStripRenderer
    {
    }
}
