/*
 * Walks a register map and writes CMSIS SVD XML: a device element with fixed 8-bit address units
 * and 32-bit width, then one peripheral per top-level block instance. A nested block instance
 * opens no peripheral of its own; its registers go into the enclosing peripheral, with offsets
 * from that peripheral's base address. Run wraps the walk in the document start and end and then
 * flushes.
 */
using System.Globalization;
using System.Xml;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Writes a register map as a CMSIS System View Description: one peripheral per top-level
    /// block, with its included registers and fields.
    /// </summary>
    internal class CyBlockRegMapSvdGenVisitor : ICyBlockRegMapVisitor
    {
        private readonly CyBlockRegMap m_map;
        private readonly XmlWriter m_writer;
        private readonly string m_deviceName;
        private readonly string m_deviceDesc;
        /// <summary>
        /// The top-level block being written; it is null between peripherals, which is how
        /// Visit(CyBlockInst) tells a top-level block from a nested one.
        /// </summary>
        private CyBlockInst m_peripheral;

        public CyBlockRegMapSvdGenVisitor(CyBlockRegMap map, XmlWriter writer, string deviceName, string deviceDesc)
        {
            m_map = map;
            m_writer = writer;
            m_deviceName = deviceName;
            m_deviceDesc = deviceDesc;
        }

        public void Run()
        {
            m_writer.WriteStartDocument();
            m_map.Visit(this);
            m_writer.WriteEndDocument();
            m_writer.Flush();
        }

        private static string Hex(uint v)
        {
            // Always eight upper-case digits, so 4096 gives 0x00001000.
            return "0x" + v.ToString("X8", CultureInfo.InvariantCulture);
        }

        public void Visit(CyBlockRegMap blockRegMap)
        {
            m_writer.WriteStartElement("device");
            m_writer.WriteElementString("name", m_deviceName);
            m_writer.WriteElementString("description", m_deviceDesc);
            m_writer.WriteElementString("addressUnitBits", "8");
            m_writer.WriteElementString("width", "32");
            m_writer.WriteStartElement("peripherals");
            foreach (CyBlockInst b in blockRegMap.Blocks)
            {
                b.Visit(this);
            }
            // Closes peripherals and then device.
            m_writer.WriteEndElement();
            m_writer.WriteEndElement();
        }

        public void Visit(CyBlockInst blockInst)
        {
            // A block is a peripheral only when no peripheral is open.
            bool isPeripheral = m_peripheral == null;
            if (isPeripheral)
            {
                m_peripheral = blockInst;
                m_writer.WriteStartElement("peripheral");
                m_writer.WriteElementString("name", blockInst.FullName);
                // A null description still writes an empty element.
                m_writer.WriteElementString("description", blockInst.Desc ?? string.Empty);
                m_writer.WriteElementString("baseAddress", Hex(blockInst.Address));
                m_writer.WriteStartElement("registers");
            }
            foreach (CyBlockElement e in blockInst.Elements)
            {
                e.Visit(this);
            }
            if (isPeripheral)
            {
                // Closes registers and peripheral, then clears the current peripheral so the next
                // top-level block opens its own.
                m_writer.WriteEndElement();
                m_writer.WriteEndElement();
                m_peripheral = null;
            }
        }

        public void Visit(CyRegister register)
        {
            if (!register.GenerateInclude)
            {
                return;
            }
            m_writer.WriteStartElement("register");
            m_writer.WriteElementString("name", register.FullName);
            m_writer.WriteElementString("description", register.Desc ?? string.Empty);
            // The offset is relative to the peripheral's base address, so a register at 0x40001010
            // in a peripheral at 0x40001000 gives 0x00000010.
            m_writer.WriteElementString("addressOffset", Hex(register.Address - m_peripheral.Address));
            m_writer.WriteElementString("size", register.BitWidth.ToString(CultureInfo.InvariantCulture));
            // The fields element is written even when no field is included, and is then empty.
            m_writer.WriteStartElement("fields");
            foreach (CyRegField f in register.Fields)
            {
                f.Visit(this);
            }
            m_writer.WriteEndElement();
            m_writer.WriteEndElement();
        }

        public void Visit(CyRegField regField)
        {
            if (!regField.GenerateInclude)
            {
                return;
            }
            m_writer.WriteStartElement("field");
            m_writer.WriteElementString("name", regField.Name);
            m_writer.WriteElementString("description", regField.Desc ?? string.Empty);
            m_writer.WriteElementString("bitOffset", regField.Offset.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteElementString("bitWidth", regField.Width.ToString(CultureInfo.InvariantCulture));
            m_writer.WriteEndElement();
        }

        /// <summary>
        /// Field values and memories are not written to this format.
        /// </summary>
        public void Visit(CyRegFieldValue regFieldValue)
        {
        }

        public void Visit(CyMemory memory)
        {
        }
    }
}
