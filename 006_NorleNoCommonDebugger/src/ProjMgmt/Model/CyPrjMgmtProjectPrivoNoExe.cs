using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A program for one chip, read from a project file (.cyprj):
    /// <code>
    /// &lt;Project&gt;
    ///   &lt;Device&gt;catalog part number&lt;/Device&gt;
    ///   &lt;ToolchainBin&gt;bin folder of the arm-none-eabi tools (optional)&lt;/ToolchainBin&gt;
    ///   &lt;Flags&gt;compiler and linker options (optional)&lt;/Flags&gt;
    ///   &lt;Elf&gt;out/prog.elf&lt;/Elf&gt;
    ///   &lt;Hex&gt;out/prog.hex&lt;/Hex&gt;
    ///   &lt;Sources&gt;&lt;File&gt;main.c&lt;/File&gt;...&lt;/Sources&gt;
    ///   &lt;CustomData guid="..." type="..."&gt;the data's own element&lt;/CustomData&gt;
    /// &lt;/Project&gt;
    /// </code>
    /// Relative paths resolve against the project file's folder. The custom data is read into
    /// objects of the types it names; a project whose data can't be read is refused.
    /// </summary>
    public class CyPrjMgmtProjectPrivoNoExe : CyPrjMgmtProjectExe
    {
        public const string PROJECT_EXTENSION = ".cyprj";
        public static readonly string GenFilesDirName = "Generated_Source";

        private const string XML_PROJECT = "Project";
        private const string XML_DEVICE = "Device";
        private const string XML_TOOLCHAIN_BIN = "ToolchainBin";
        private const string XML_FLAGS = "Flags";
        private const string XML_ELF = "Elf";
        private const string XML_HEX = "Hex";
        private const string XML_SOURCES = "Sources";
        private const string XML_FILE = "File";
        private const string XML_CUSTOM_DATA = "CustomData";
        private const string XML_GUID = "guid";
        private const string XML_TYPE = "type";

        private readonly XmlDocument m_doc;
        private ICyToolChain m_toolchain;

        private CyPrjMgmtProjectPrivoNoExe(CyPrjMgmtWrkspc workspace, string virtualName, XmlDocument doc)
            : base(workspace, virtualName)
        {
            m_doc = doc;
            BuildVariation = DralaLixProjectVariation.Default;
            DebugTarget = DralaLixProjectDebugTarget.DebugProject;
        }

        /// <summary>
        /// The chip the project file names, from the device catalog.
        /// </summary>
        public ICyDcDevice SelectedDevice { get; private set; }

        public DralaLixProjectVariation BuildVariation { get; private set; }

        public DralaLixProjectDebugTarget DebugTarget { get; private set; }

        public override ICyToolChain GetCurrentToolchain()
        {
            return m_toolchain;
        }

        /// <summary>
        /// A plain project is not bootloadable, so it has no bootloader data.
        /// </summary>
        public CyErr GetBootloadableData(out CyBootloadableBuildData data)
        {
            data = null;
            return new CyErr("The project \"{0}\" is not bootloadable.", VirtualName);
        }

        /// <summary>
        /// Reads the project file into a project of the workspace; a file that is missing, is no
        /// XML, or lacks the chip or an output is refused with the reason.
        /// </summary>
        public static CyErr Load(CyPrjMgmtWrkspc workspace, string fileName, out CyPrjMgmtProjectPrivoNoExe project)
        {
            project = null;
            string path = Path.GetFullPath(CyPathUtil.MakeSlashesUniform(fileName));
            if (!File.Exists(path))
            {
                return new CyErr("The project file \"{0}\" does not exist.", path);
            }

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch (Exception e)
            {
                return new CyErr("The project file \"{0}\" could not be read: {1}", path, e.Message);
            }
            XmlElement root = doc.DocumentElement;
            if (root.Name != XML_PROJECT)
            {
                return new CyErr("The project file \"{0}\" holds no <{1}> element.", path, XML_PROJECT);
            }

            CyPrjMgmtProjectPrivoNoExe prj = new CyPrjMgmtProjectPrivoNoExe(workspace, path, doc);
            string dir = prj.VirtualDirectoryName;
            string deviceName = Text(root, XML_DEVICE);
            string elf = Text(root, XML_ELF);
            string hex = Text(root, XML_HEX);
            if (deviceName == null || elf == null || hex == null)
            {
                return new CyErr("The project file \"{0}\" must name the <{1}>, the <{2}> file and the <{3}> file.", path, XML_DEVICE, XML_ELF, XML_HEX);
            }
            CyDcPlugin dcPlugin = CyDcPlugin.GetAppPlugin();
            prj.SelectedDevice = dcPlugin == null ? null : dcPlugin.DeviceCatalog.GetDevice(deviceName);
            if (prj.SelectedDevice == null)
            {
                return new CyErr("The chip \"{0}\" of the project file \"{1}\" is not in the device catalog.", deviceName, path);
            }
            prj.ElfFile = Resolve(dir, elf);
            prj.HexFile = Resolve(dir, hex);
            prj.Flags = Text(root, XML_FLAGS) ?? string.Empty;
            foreach (XmlElement file in root.SelectNodes(XML_SOURCES + "/" + XML_FILE))
            {
                prj.Items.Add(new CyPrjMgmtItem(Resolve(dir, file.InnerText.Trim())));
            }

            foreach (XmlElement element in root.SelectNodes(XML_CUSTOM_DATA))
            {
                CyErr err = prj.ReadCustomData(element);
                if (err.IsNotOk)
                {
                    return new CyErr("The project file \"{0}\" could not be read: {1}", path, err.Message);
                }
            }

            string binDir = Text(root, XML_TOOLCHAIN_BIN);
            binDir = string.IsNullOrEmpty(binDir) ? CyPathUtil.MakeSlashesUniform(CyExternalExecutables.ARM_BIN) : Resolve(dir, binDir);
            prj.m_toolchain = new CyArmGccToolchain(Guid.NewGuid(), binDir);
            prj.CurrentToolchainContext = new CyToolchainContext(prj.m_toolchain.ID);
            CyToolchainMgr toolchains = CyToolchainMgr.GetAppPlugin();
            if (toolchains != null)
            {
                toolchains.AddToolchain(prj.m_toolchain);
            }

            project = prj;
            return CyErr.OK;
        }

        /// <summary>
        /// Reads one CustomData element into an object of its recorded type. Data of a type that
        /// no loaded assembly holds stays as XML and is written back as it was.
        /// </summary>
        private CyErr ReadCustomData(XmlElement element)
        {
            Guid guid;
            if (!Guid.TryParse(element.GetAttribute(XML_GUID), out guid))
            {
                return new CyErr("<{0}> has no valid {1} attribute.", XML_CUSTOM_DATA, XML_GUID);
            }
            Type type = Type.GetType(element.GetAttribute(XML_TYPE));
            if (type == null)
            {
                return CyErr.OK;
            }
            // The data wrote its own element inside the CustomData element, and reads from it.
            XmlNode content = element.FirstChild;
            while (content != null && content.NodeType != XmlNodeType.Element)
            {
                content = content.NextSibling;
            }
            try
            {
                IXmlSerializable data = (IXmlSerializable)Activator.CreateInstance(type);
                using (XmlReader reader = new XmlNodeReader(content ?? element))
                {
                    reader.MoveToContent();
                    data.ReadXml(reader);
                }
                m_customData[guid] = data;
                return CyErr.OK;
            }
            catch (Exception e)
            {
                return new CyErr(e, "{0} {1}", type.FullName, e.Message);
            }
        }

        private static string Text(XmlElement root, string name)
        {
            XmlNode node = root.SelectSingleNode(name);
            return node == null ? null : node.InnerText.Trim();
        }

        private static string Resolve(string dir, string path)
        {
            return Path.GetFullPath(Path.Combine(dir, CyPathUtil.MakeSlashesUniform(path)));
        }

        /// <summary>
        /// Writes the project file back as it was read, with the custom data in its current
        /// state.
        /// </summary>
        public override CyErr Save()
        {
            try
            {
                XmlElement root = m_doc.DocumentElement;
                foreach (XmlElement element in root.SelectNodes(XML_CUSTOM_DATA))
                {
                    Guid guid;
                    if (Guid.TryParse(element.GetAttribute(XML_GUID), out guid) && m_customData.ContainsKey(guid))
                    {
                        root.RemoveChild(element);
                    }
                }
                foreach (var pair in m_customData)
                {
                    Type type = pair.Value.GetType();
                    using (XmlWriter writer = root.CreateNavigator().AppendChild())
                    {
                        writer.WriteStartElement(XML_CUSTOM_DATA);
                        writer.WriteAttributeString(XML_GUID, pair.Key.ToString("B"));
                        writer.WriteAttributeString(XML_TYPE, type.FullName + ", " + type.Assembly.GetName().Name);
                        pair.Value.WriteXml(writer);
                        writer.WriteEndElement();
                    }
                }
                m_doc.Save(VirtualName);
                return CyErr.OK;
            }
            catch (Exception e)
            {
                return new CyErr(e, "The project file \"{0}\" could not be saved.", VirtualName);
            }
        }
    }
}
