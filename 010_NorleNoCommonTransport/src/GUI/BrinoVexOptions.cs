/*
 * Base user control for transport option panels; handlers for OnOptionsChanged are added and
 * removed under the shared transport lock, and subclasses call DoOptionsChanged to notify them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
namespace NorleNo.Common.Transport.GUI
{
    public class BrinoVexOptions : UserControl
    {
        private EventHandler m_onOptionsChanged;

        public event EventHandler OnOptionsChanged
        {
            add
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_onOptionsChanged += value;
                }
            }
            remove
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_onOptionsChanged -= value;
                }
            }
        }
        
        public virtual bool ValidSettings
        {
            get
            {
                // A panel that does not override this reports its settings as invalid.
                return false;
            }
        }

        protected BrinoVexOptions()
        {
        }

        public virtual void SaveSettings()
        { }

        protected void DoOptionsChanged()
        {
            // Raises the event to every handler subscribed at the time of the call, passing this
            // panel as sender.
            CyBasic.RaiseEvent(m_onOptionsChanged, this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            
            // BrinoVexOptions
            this.MaximumSize = new Size(200, 130);
            this.MinimumSize = new Size(200, 130);
            this.Name = "BrinoVexOptions";
            this.Size = new Size(200, 130);

            this.ResumeLayout(false);
        }
    }
}
