using System;
using System.IO.Ports;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI
{
    /// <summary>
    /// UART options: baud rate, data bits, stop bits and parity, read from and saved to the serial
    /// settings.
    /// </summary>
    public class CySerialOptions : BrinoVexOptions
    {
        private static readonly int[] BAUDS = { 9600, 19200, 38400, 57600, 115200 };
        private static readonly int[] DATA_BITS = { 7, 8 };

        private readonly ICySerialSettings m_settings;
        private ComboBox m_cboBaud;
        private ComboBox m_cboDataBits;
        private ComboBox m_cboStopBits;
        private ComboBox m_cboParity;

        public int Baud
        {
            get { return (int)m_cboBaud.SelectedItem; }
            set { Select(m_cboBaud, value); }
        }

        public int DataBits
        {
            get { return (int)m_cboDataBits.SelectedItem; }
            set { Select(m_cboDataBits, value); }
        }

        public StopBits StopBits
        {
            get { return (StopBits)m_cboStopBits.SelectedItem; }
            set { Select(m_cboStopBits, value); }
        }

        public Parity Parity
        {
            get { return (Parity)m_cboParity.SelectedItem; }
            set { Select(m_cboParity, value); }
        }

        public override bool ValidSettings
        {
            get
            {
                return m_cboBaud.SelectedItem != null && m_cboDataBits.SelectedItem != null &&
                    m_cboStopBits.SelectedItem != null && m_cboParity.SelectedItem != null;
            }
        }

        /// <summary>
        /// The panel starts from the stored settings. err is not changed: a CyErr is fixed once made.
        /// </summary>
        public CySerialOptions(ICySerialSettings settings, CyErr err)
        {
            m_settings = settings;
            m_cboBaud = AddCombo("Baud rate:", 0, Array.ConvertAll(BAUDS, b => (object)b));
            m_cboDataBits = AddCombo("Data bits:", 1, Array.ConvertAll(DATA_BITS, b => (object)b));
            m_cboStopBits = AddCombo("Stop bits:", 2, new object[] { StopBits.One, StopBits.OnePointFive, StopBits.Two });
            m_cboParity = AddCombo("Parity:", 3, new object[] { Parity.None, Parity.Odd, Parity.Even, Parity.Mark, Parity.Space });

            Baud = settings.SelectedSerialBaud;
            DataBits = settings.SelectedSerialDataBits;
            StopBits = (StopBits)settings.SelectedSerialStopBits;
            Parity = (Parity)settings.SelectedSerialParity;
        }

        public override void SaveSettings()
        {
            m_settings.SelectedSerialBaud = Baud;
            m_settings.SelectedSerialDataBits = DataBits;
            m_settings.SelectedSerialStopBits = (int)StopBits;
            m_settings.SelectedSerialParity = (int)Parity;
            m_settings.Save();
        }

        private ComboBox AddCombo(string text, int row, object[] items)
        {
            Controls.Add(new Label { Text = text, Left = 2, Top = 6 + row * 26, Width = 70 });
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 77, Top = 3 + row * 26, Width = 100 };
            combo.Items.AddRange(items);
            combo.SelectedIndexChanged += delegate { DoOptionsChanged(); };
            Controls.Add(combo);
            return combo;
        }

        /// <summary>
        /// Selects the item equal to value; a value not in the list leaves nothing selected.
        /// </summary>
        private static void Select(ComboBox combo, object value)
        {
            combo.SelectedIndex = combo.Items.IndexOf(value);
        }
    }
}
