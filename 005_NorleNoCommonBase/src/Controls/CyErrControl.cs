/*
 * Small 16x16 error indicator: a picture box filling the control shows an icon, and hovering over
 * it pops up a tooltip with the current error text. Setting ErrorText shows the control when the
 * text is non-empty and hides it when empty, except in the designer, so the constructor's empty
 * text starts it hidden at run time. The tooltip is created outside the designer component
 * container and is disposed on its own in Dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace NorleNo.Common.Base.Controls
{
    public class CyErrControl : UserControl
    {
        private ToolTip m_tooltip;
        private string m_errMsg;
        private IContainer components;
        private PictureBox m_errPic;

        public Image ImageIcon
        {
            get
            {
                return m_errPic.Image;
            }
            set
            {
                m_errPic.Image = value;
            }
        }

        public string ToolTipTitle
        {
            get
            {
               return m_tooltip.ToolTipTitle;
            }
            set
            {
                m_tooltip.ToolTipTitle = value;
            }
        }

        public string ErrorText
        {
            get
            {
                return m_errMsg;
            }
            set
            {
                m_errMsg = value;
                if (!DesignMode)
                {
                    // Null and empty text both hide the control.
                    Visible = !string.IsNullOrEmpty(value);
                }
            }
        }

        public CyErrControl() 
        {
            InitializeComponent();

            // Add mouse hover event
            m_errPic.MouseHover += new EventHandler(pictureBox1_MouseHover);

            // Enable transparent back color for control
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Create the tooltip
            m_tooltip = new ToolTip();
            // Zero delays make the tooltip appear at once, and the maximum pop delay keeps it up
            // while the pointer stays.
            m_tooltip.AutoPopDelay = Int32.MaxValue;
            m_tooltip.AutomaticDelay = 0;
            m_tooltip.InitialDelay = 0;
            m_tooltip.ReshowDelay = 0;
            m_tooltip.ShowAlways = true;
            m_tooltip.ToolTipTitle = "Error";
            BackColor = Color.Transparent;
            ErrorText = string.Empty;
        }

        void pictureBox1_MouseHover(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(m_errMsg))
            {
                // The tooltip is shown explicitly with the maximum duration, and nothing appears
                // for empty text.
                m_tooltip.Show(m_errMsg, m_errPic, Int32.MaxValue);
            }
        }

        private void PerformDispose()
        {
            m_tooltip.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tooltip is not in components, so it needs its own disposal.
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            m_errPic = new PictureBox();
            ((ISupportInitialize)m_errPic).BeginInit();
            SuspendLayout();

            // m_errPic
            m_errPic.Dock = DockStyle.Fill;
            m_errPic.Image = MiroVikResources.ErrorImage;
            m_errPic.Location = new Point(0, 0);
            m_errPic.Name = "pictureBox1";
            m_errPic.Size = new Size(16, 16);
            m_errPic.SizeMode = PictureBoxSizeMode.Zoom;
            m_errPic.TabIndex = 0;
            m_errPic.TabStop = false;

            // CyErrControl
            AutoScaleMode = AutoScaleMode.Inherit;
            BackColor = Color.Transparent;
            BackgroundImageLayout = ImageLayout.Zoom;
            Controls.Add(m_errPic);
            DoubleBuffered = true;
            Name = "CyErrControl";
            Size = new Size(16, 16);
            ((ISupportInitialize)m_errPic).EndInit();
            ResumeLayout(false);
        }
    }
}
