/*
 * Walks a register map with the visitor calls and writes a plain text listing. The listing has a
 * comment line naming the device, an [Sfr] header, and then one line per included register, each
 * followed by one line per included field of it. Run drives the walk and flushes the writer.
 * Visit(register) stores the current register, so the field lines can repeat its name, address and
 * size. Field values and memories produce nothing.
 */
using System.Globalization;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Writes a register map as a debugger device description (DDF): an [Sfr] section with one
    /// line per included register and one per field.
    /// </summary>
    internal class CyBlockRegMapDDFGenVisitor : ICyBlockRegMapVisitor
    {
        private readonly CyBlockRegMap m_map;
        private readonly StreamWriter m_writer;
        private readonly string m_deviceName;
        /// <summary>
        /// The register whose fields are being written; it is set before its fields are visited.
        /// </summary>
        private CyRegister m_register;

        public CyBlockRegMapDDFGenVisitor(CyBlockRegMap map, StreamWriter writer, string deviceName)
        {
            m_map = map;
            m_writer = writer;
            m_deviceName = deviceName;
        }

        public void Run()
        {
            m_writer.WriteLine("; Register definitions of {0}", m_deviceName);
            m_writer.WriteLine("[Sfr]");
            m_map.Visit(this);
            m_writer.Flush();
        }

        public void Visit(CyBlockRegMap blockRegMap)
        {
            foreach (CyBlockInst b in blockRegMap.Blocks)
            {
                b.Visit(this);
            }
        }

        public void Visit(CyBlockInst blockInst)
        {
            foreach (CyBlockElement e in blockInst.Elements)
            {
                e.Visit(this);
            }
        }

        public void Visit(CyRegister register)
        {
            // An excluded register returns here, so none of its fields are written even if they
            // are included.
            if (!register.GenerateInclude)
            {
                return;
            }
            m_register = register;
            // The address is written as eight hex digits, for example 0x40001000.
            m_writer.WriteLine("sfr = \"{0}\", \"Memory\", 0x{1:X8}, {2}, base=16", register.FullName, register.Address, register.Size);
            foreach (CyRegField f in register.Fields)
            {
                f.Visit(this);
            }
        }

        public void Visit(CyRegField regField)
        {
            if (!regField.GenerateInclude)
            {
                return;
            }
            // The bit range runs from Offset to Offset+Width-1, so Offset 4 and Width 3 give
            // bitRange=4-6.
            m_writer.WriteLine("sfr = \"{0}.{1}\", \"Memory\", 0x{2:X8}, {3}, base=16, bitRange={4}-{5}",
                m_register.FullName, regField.Name, m_register.Address, m_register.Size,
                regField.Offset, regField.Offset + regField.Width - 1);
        }

        public void Visit(CyRegFieldValue regFieldValue)
        {
        }

        public void Visit(CyMemory memory)
        {
        }
    }
}
