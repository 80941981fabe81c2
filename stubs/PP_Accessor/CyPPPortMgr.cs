// Stand-in: the port manager of the probe library PP_Accessor. It knows one probe ("PrivoNo3/0A1B2C3D")
// and keeps its settings per port type and protocol in memory, in a settings file and in a small settings
// control. Methods return 0 on success, otherwise -1 with the reason in LastError.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace PP_Accessor
{
    public class CyPPPortMgr
    {
        public const string PORT_TYPE = "PrivoNo3";
        public const string PORT_NAME = PORT_TYPE + "/0A1B2C3D";
        public const CyTransferProtocol PORT_PROTOCOLS = CyTransferProtocol.I2C | CyTransferProtocol.JTAG |
            CyTransferProtocol.SPI | CyTransferProtocol.SWD | CyTransferProtocol.SWV;

        private static readonly string[] SETTING_NAMES = { "FREQUENCY", "POWER", "CONNECTOR", "MODE" };
        private static readonly string[] SETTING_DEFAULTS = { "1500000", "0", "0", "0" };

        private readonly Dictionary<string, Dictionary<string, string>> m_settings = new Dictionary<string, Dictionary<string, string>>();
        private readonly List<CyPPPort> m_openPorts = new List<CyPPPort>();

        public event DelegateControlChanged OnControlChanged;

        public string LastError { get; private set; }

        public CyPPPortMgr()
        {
            RestoreDefaults();
        }

        public string[] GetPorts()
        {
            return new[] { PORT_NAME };
        }

        public string[] GetPortTypes(CyTransferProtocol protocol)
        {
            return ((PORT_PROTOCOLS & protocol) == protocol && protocol != CyTransferProtocol.NONE) ? new[] { PORT_TYPE } : new string[0];
        }

        public int GetProtocols(string portType, out CyTransferProtocol protocols)
        {
            protocols = CyTransferProtocol.NONE;
            if (portType != PORT_TYPE)
                return Fail("Unknown port type '{0}'", portType);
            protocols = PORT_PROTOCOLS;
            return 0;
        }

        public int OpenPort(string name, out CyPPPort port)
        {
            port = null;
            if (name != PORT_NAME)
                return Fail("Port '{0}' not found", name);
            if (m_openPorts.Count > 0)
                return Fail("Port '{0}' is already open", name);
            port = new CyPPPort(this, name, PORT_TYPE);
            m_openPorts.Add(port);
            return 0;
        }

        public int ClosePort(CyPPPort port)
        {
            if (!m_openPorts.Remove(port))
                return Fail("Port is not open");
            port.AbortProgramming();
            return 0;
        }

        public int GetSettingsControl(string portType, CyTransferProtocol protocol, out Control ctrl)
        {
            ctrl = null;
            Dictionary<string, string> values;
            if (!m_settings.TryGetValue(Key(portType, protocol), out values))
                return Fail("No settings for {0} {1}", portType, protocol);
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true };
            foreach (string name in SETTING_NAMES)
            {
                var box = new TextBox { Name = name, Text = values[name] };
                box.TextChanged += delegate
                {
                    m_settings[Key(portType, protocol)][name] = box.Text;
                    if (OnControlChanged != null)
                        OnControlChanged(portType, protocol);
                };
                table.Controls.Add(new Label { Text = name, AutoSize = true });
                table.Controls.Add(box);
            }
            table.Tag = Key(portType, protocol);
            m_controls.Add(table);
            ctrl = table;
            return 0;
        }

        private readonly List<TableLayoutPanel> m_controls = new List<TableLayoutPanel>();

        public int SaveSettings(string path)
        {
            try
            {
                var root = new XElement("ppdeviceio", m_settings.Select(kvp => new XElement("settings", new XAttribute("key", kvp.Key),
                    kvp.Value.Select(s => new XElement("setting", new XAttribute("name", s.Key), new XAttribute("value", s.Value))))));
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                root.Save(path);
                return 0;
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        /// <summary>
        /// An empty path, or a settings file not saved yet, restores the defaults; otherwise the
        /// settings file is read.
        /// </summary>
        public int RestoreSettings(string path)
        {
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                RestoreDefaults();
            }
            else
            {
                try
                {
                    foreach (XElement e in XElement.Load(path).Elements("settings"))
                    {
                        Dictionary<string, string> values;
                        if (m_settings.TryGetValue((string)e.Attribute("key"), out values))
                        {
                            foreach (XElement s in e.Elements("setting"))
                                values[(string)s.Attribute("name")] = (string)s.Attribute("value");
                        }
                    }
                }
                catch (Exception ex)
                {
                    return Fail(ex.Message);
                }
            }
            foreach (TableLayoutPanel table in m_controls)
            {
                foreach (Control c in table.Controls)
                {
                    if (c is TextBox)
                        c.Text = m_settings[(string)table.Tag][c.Name];
                }
            }
            return 0;
        }

        private void RestoreDefaults()
        {
            foreach (CyTransferProtocol p in new[] { CyTransferProtocol.I2C, CyTransferProtocol.JTAG, CyTransferProtocol.SPI, CyTransferProtocol.SWD, CyTransferProtocol.SWV })
            {
                var values = new Dictionary<string, string>();
                for (int i = 0; i < SETTING_NAMES.Length; i++)
                    values[SETTING_NAMES[i]] = SETTING_DEFAULTS[i];
                m_settings[Key(PORT_TYPE, p)] = values;
            }
        }

        internal Dictionary<string, string> GetSettings(string portType, CyTransferProtocol protocol)
        {
            Dictionary<string, string> values;
            m_settings.TryGetValue(Key(portType, protocol), out values);
            return values;
        }

        private static string Key(string portType, CyTransferProtocol protocol)
        {
            return portType + "/" + (int)protocol;
        }

        internal int Fail(string fmt, params object[] args)
        {
            LastError = String.Format(fmt, args);
            return -1;
        }
    }
}
