// Stand-in: the status bar of the UI library, a WinForms StatusStrip showing StatusBarPanel labels.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.UIStudio.Bar
{
    public class StatusBarPanel : Component
    {
        private string m_text;

        public StatusBarPanel()
        {
            Label = new ToolStripStatusLabel();
        }

        public string Key { get; set; }
        internal ToolStripStatusLabel Label { get; private set; }

        public string Text
        {
            get { return m_text; }
            set
            {
                m_text = value;
                Label.Text = value;
            }
        }

        /// <summary>
        /// A spring panel takes the width left over by the others.
        /// </summary>
        public bool Spring
        {
            get { return Label.Spring; }
            set
            {
                Label.Spring = value;
                Label.TextAlign = value ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter;
            }
        }
    }

    /// <summary>
    /// The panels shown, in order; changes show at once.
    /// </summary>
    public class StatusBarPanelCollection : List<StatusBarPanel>
    {
        private readonly StatusStrip m_strip;

        internal StatusBarPanelCollection(StatusStrip strip)
        {
            m_strip = strip;
        }

        public new void Add(StatusBarPanel panel)
        {
            base.Add(panel);
            m_strip.Items.Add(panel.Label);
        }

        public new void Clear()
        {
            base.Clear();
            m_strip.Items.Clear();
        }
    }

    /// <summary>
    /// The renderer only supplies a font here, and WinForms draws the strip itself, unlike the
    /// library, whose status bar paints through its renderer.
    /// </summary>
    public class StatusBarRenderer : IDisposable
    {
        public Font StatusBarPanelDefaultFont
        {
            get { return SystemFonts.StatusFont; }
        }

        public void Dispose()
        {
        }
    }

    public class StatusBar : Control
    {
        private readonly StatusStrip m_strip;

        public StatusBar()
        {
            m_strip = new StatusStrip();
            m_strip.Dock = DockStyle.Fill;
            Controls.Add(m_strip);
            Dock = DockStyle.Bottom;
            Height = 24;
            Panels = new StatusBarPanelCollection(m_strip);
            Renderer = new StatusBarRenderer();
        }

        public StatusBarPanelCollection Panels { get; private set; }
        public StatusBarRenderer Renderer { get; set; }

        public bool GripperVisible
        {
            get { return m_strip.SizingGrip; }
            set { m_strip.SizingGrip = value; }
        }
    }
}
