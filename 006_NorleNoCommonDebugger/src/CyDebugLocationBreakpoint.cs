/*
 * Models debugger breakpoints of five kinds: source file and line, raw address, function name,
 * named variable watch and memory address watch. They share an abstract base that holds the
 * enabled flag, condition, hit count, temporary and hardware flags, backend data and a filter
 * list. Each kind supplies its own location text, clone and XML read/write. Writing uses format
 * version 1 when no filter is set and version 2 otherwise, where version 2 appends the filter list
 * as child content after the attributes. Reading dispatches on the version stored in the start
 * element and throws for any version other than 1 or 2.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Holds the state common to every breakpoint kind. Subclasses must provide GetLocation, the
    /// CanonicalAnchor setter, ReadXml, WriteXml and Clone, and they build their XML from the
    /// protected base read/write helpers below.
    /// </summary>
    public abstract class CyBreakpoint : IXmlSerializable, ICloneable, ICyBreakpoint
    {
        /// <summary>
        /// Parameter order here is condition, hitCount, temp, hardware, which differs from the
        /// subclass constructors, so subclasses must reorder when forwarding. A new breakpoint
        /// starts enabled.
        /// </summary>
        protected CyBreakpoint(string condition, uint hitCount, bool temp, bool hardware)
        {
            m_enabled = true;
            m_condition = condition;
            m_hitCount = hitCount;
            m_temp = temp;
            m_hardware = hardware;
        }

        protected abstract string GetLocation();

        /// <summary>
        /// Reports the address from BackendData when it is set. With no backend data, addr is 0 and
        /// an error CyErr is returned. CyMemoryWatchpoint overrides this to report its own stored
        /// address instead.
        /// </summary>
        public virtual CyErr GetHardwareAddress(out ulong addr)
        {
            if (BackendData != null)
            {
                addr = BackendData.Address;
                return CyErr.Ok;
            }
            addr = 0;
            return new CyErr("Unable to obtain requested information.");
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public string Condition
        {
            get { return m_condition; }
            set { m_condition = value; }
        }

        public uint HitCount
        {
            get { return m_hitCount; }
            set { m_hitCount = value; }
        }

        public bool Temporary
        {
            get { return m_temp; }
            set { m_temp = value; }
        }

        public bool Hardware
        {
            get { return m_hardware; }
            set { m_hardware = value; }
        }

        /// <summary>
        /// Starts null and is only assigned from outside this class. GetHardwareAddress reads it.
        /// </summary>
        public CyReturnedBreakPoint BackendData
        {
            get { return m_backendData; }
            set { m_backendData = value; }
        }

        public abstract string CanonicalAnchor
        {
            set;
        }

        public string Location
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetLocation());
                if (BreakpointFilter != null)
                {
                    sb.Append(" ").Append(BreakpointFilter.DisplayString);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Exposes the first entry of the filter list. Setting replaces the whole list with the one
        /// value, and setting null empties it. The getter returns the first item even if
        /// ReadBaseElements_v2 appended more than one.
        /// </summary>
        public ICyBreakpointFilter BreakpointFilter
        {
            get 
            {
                if (m_breakpointFilters.Count > 0)
                {
                    return m_breakpointFilters[0];
                }
                return null;
            }
            set
            {
                m_breakpointFilters.Clear();
                if (value != null)
                {
                    m_breakpointFilters.Add(value);
                }
            }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public abstract void ReadXml(XmlReader reader);

        public abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// Reads the shared attributes from the element the reader is on. A missing or malformed
        /// hitcount or enabled attribute makes the parse throw, while condition is taken as-is,
        /// null when absent.
        /// </summary>
        protected void ReadBaseAttributes(XmlReader reader)
        {
            Condition = reader[ConditionTag];
            HitCount = uint.Parse(reader[HitCountTag]);
            Enabled = bool.Parse(reader[EnabledTag]);

            // Hardware and temporary share one try block. If hardware parses as "False" but the
            // temporary attribute is missing, Hardware is first set false and then reset to true
            // in the catch.
            try
            {
                Hardware = bool.Parse(reader[HardwareTag]);
                Temporary = bool.Parse(reader[TempararyTag]);
            }
            catch (Exception)
            {
                // Fallback used when either flag cannot be read: a hardware, non-temporary
                // breakpoint.
                Hardware = true;
                Temporary = false;
            }
        }

        /// <summary>
        /// Reads the filter list that follows the attributes in version-2 data. Subclasses call it
        /// after ReadBaseAttributes and before CheckEndElement. Items are appended to the existing
        /// filter list without clearing it first.
        /// </summary>
        protected void ReadBaseElements_v2(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);
            List<IXmlSerializable> items = CyXmlSerializableTools.ReadXmlListNoCount(
                                                reader, BreakpointFiltersTag);

            foreach (IXmlSerializable item in items)
            {
                ICyBreakpointFilter breakpointFilter = item as ICyBreakpointFilter;
                if (breakpointFilter != null)
                {
                    m_breakpointFilters.Add(breakpointFilter);
                }
                else
                {
                    // Any list item that is not an ICyBreakpointFilter aborts the read with a
                    // version exception carrying the string "1".
                    throw new CyXmlIllFormedVersionException(GetType().ToString(), "1", reader.Depth);
                }
            }

            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Writes the five shared attributes. XmlWriter only accepts attributes before element
        /// content, so this must run before WriteBaseElements_v2. The bool values are written with
        /// ToString as "True"/"False", which bool.Parse in ReadBaseAttributes reads back.
        /// </summary>
        protected void WriteBaseAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString(HitCountTag, m_hitCount.ToString());
            writer.WriteAttributeString(ConditionTag, m_condition);
            writer.WriteAttributeString(EnabledTag, m_enabled.ToString());
            writer.WriteAttributeString(HardwareTag, m_hardware.ToString());
            writer.WriteAttributeString(TempararyTag, m_temp.ToString());
        }

        /// <summary>
        /// Writes the filter list as content of the current element. Callers invoke it after all
        /// attributes have been written.
        /// </summary>
        protected void WriteBaseElements_v2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteSerializableListNoCount(writer, BreakpointFiltersTag,
                                                  m_breakpointFilters);
        }

        #endregion

        /// <summary>
        /// Uses Location, so the display text includes the filter text when a filter is set.
        /// </summary>
        public override string ToString()
        {
            return Location;
        }

        #region ICloneable Members

        abstract public object Clone();

        #endregion

        /// <summary>
        /// These attribute and element names are what saved data contains. Renaming one means
        /// existing data no longer matches: for the hardware or temporary names, ReadBaseAttributes
        /// silently falls back to its defaults, and for the others the parse throws.
        /// </summary>
        private const string EnabledTag = "enabled";
        private const string HitCountTag = "hitcount";
        private const string ConditionTag = "condition";
        private const string HardwareTag = "hardware";
        private const string TempararyTag = "temparary";
        private const string BreakpointFiltersTag = "breakpoint_filters";

        private bool m_enabled;
        private string m_condition;
        private uint m_hitCount;
        private bool m_temp;
        private bool m_hardware;
        private CyReturnedBreakPoint m_backendData = null;

        /// <summary>
        /// Initialised empty so the BreakpointFilter getter and the WriteXml version choice work
        /// before any filter is set.
        /// </summary>
        private List<ICyBreakpointFilter> m_breakpointFilters = new List<ICyBreakpointFilter>();
    }

    /// <summary>
    /// Breakpoint on a source file and line number. It also keeps a persistent file name, derived
    /// when the canonical anchor is set, which serialization prefers over the plain file name.
    /// </summary>
    [Guid("76464711-0AE1-4583-B869-F07A0403FC6E")]
    [CyTypeMapper()]
    public class CyFileLineBreakpoint : CyBreakpoint
    {
        public CyFileLineBreakpoint()
            : this(string.Empty, 0, false, false, 0, string.Empty) { }

        public CyFileLineBreakpoint(string file, int line, bool hardware, bool temp, uint hitCount, string condition)
            :base(condition, hitCount, temp, hardware)
        {      
            m_file = file;
            m_line = line;
        }

        /// <summary>
        /// Enabled is copied after construction because the base constructor starts every
        /// breakpoint enabled. The line number is cast to int.
        /// </summary>
        public CyFileLineBreakpoint(CyAutoDbgFileBrkPtInfo info)
            : this(info.FileName, (int)info.LineNumber, info.Hardware,
                   info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            Enabled = info.Enabled;
        }

        public string Filename
        {
            get { return m_file; }
            set { m_file = value; }
        }

        public int Line
        {
            get { return m_line; }
            set { m_line = value; }
        }

        protected override string GetLocation()
        {
            return m_file + ":" + m_line;
        }

        /// <summary>
        /// Uses the application's path utility with the given anchor to replace m_file with its
        /// canonical form, then derives the persistent name from that canonical path. The error
        /// output of CreateCanonical is not examined here.
        /// </summary>
        public override string CanonicalAnchor
        {
            set 
            { 
                CyErr err;
                CyPathUtil helper = CyApp.GetCurrentApp().PathUtil;
                m_file = helper.CreateCanonical(m_file, value, out err);
                m_persistentFileName = helper.CreatePersistent(m_file, value);
            }
        }

        /// <summary>
        /// When ReadTypeStartElement returns false, nothing is read and the fields keep their
        /// current values. Otherwise the version-specific reader runs, then the end element is
        /// checked against the name read from the start element before the reader moves on.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            int version;
            string name;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyFileLineBreakpoint),
                                                            out name, out version))
            {

                switch (version)
                {
                    case 1:
                    {
                        DeserializeVersion1(reader);
                        break;
                    }
                    case 2:
                    {
                        DeserializeVersion2(reader);
                        break;
                    }
                    default:
                    {
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),
                                                                 version.ToString(),
                                                                 reader.Depth);
                    }
                }

                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Picks the format from the filter: version 1 with no filter, version 2 with a filter,
        /// which adds the filter list after the attributes.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (BreakpointFilter == null)
            {
                WriteXmlVersion1(writer);
            }
            else
            {
                WriteXmlVersion2(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFileLineBreakpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFileLineBreakpoint), 2);
            WriteXmlCommon(writer);
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the file name as the persistent name when one exists, otherwise as m_file. For
        /// example, after CanonicalAnchor is set, the persistent name is written; a breakpoint
        /// built only with a file name writes that name. If both are empty, as after the
        /// parameterless constructor, this throws.
        /// </summary>
        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);

            if (string.IsNullOrEmpty(m_persistentFileName)
                && string.IsNullOrEmpty(m_file))
            {
                throw new Exception("No persistent file name available for serialization.");
            }
            else if (string.IsNullOrEmpty(m_persistentFileName))
            {
                writer.WriteAttributeString(FilenameTag, m_file);
            }
            else
            {
                writer.WriteAttributeString(FilenameTag, m_persistentFileName);
            }

            // The line is written in decimal and read back with int.Parse.
            writer.WriteAttributeString(LineNumberTag, m_line.ToString());
        }

        /// <summary>
        /// The stored file name goes straight into m_file and no persistent name is set. A later
        /// write therefore emits m_file until CanonicalAnchor is assigned.
        /// </summary>
        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_file = reader[FilenameTag];
            m_line = int.Parse(reader[LineNumberTag]);
        }

        /// <summary>
        /// Same attributes as version 1, followed by the filter list.
        /// </summary>
        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_file = reader[FilenameTag];
            m_line = int.Parse(reader[LineNumberTag]);
            ReadBaseElements_v2(reader);
        }

        /// <summary>
        /// The copy gets the file, line, hardware, temporary, hit count, condition and enabled
        /// state through the constructor. Only these values are passed to the new instance.
        /// </summary>
        public override object Clone()
        {
            CyBreakpoint to_return = new CyFileLineBreakpoint(m_file, m_line, Hardware, Temporary, HitCount, Condition);
            to_return.Enabled = Enabled;
            return to_return;
        }

        private const string FilenameTag = "filename";
        private const string LineNumberTag = "linenumber";

        private string m_persistentFileName;
        private string m_file;
        private int m_line;
    }

    /// <summary>
    /// Breakpoint on a raw numeric address. It has no path to canonicalise, so its anchor setter
    /// does nothing.
    /// </summary>
    [CyTypeMapper()]
    [Guid("29654B42-C94B-4600-8A0C-B0C3A1F19746")]
    public class CyAddressBreakpoint : CyBreakpoint
    {
        private const string AddressTag = "address";

        public CyAddressBreakpoint()
            : this(0, false, false, 0, string.Empty) { }

        /// <summary>
        /// Hit count and condition are optional and default to 0 and an empty string.
        /// </summary>
        public CyAddressBreakpoint(ulong address, bool hardware, bool temp, uint hitCount = 0, string condition = "")
            : base(condition, hitCount, temp, hardware)
        {
            m_address = address;
        }

        /// <summary>
        /// Enabled is copied afterwards because the base constructor sets it to true.
        /// </summary>
        public CyAddressBreakpoint(CyAutoDbgAddrBrkPtInfo info)
            : this(info.Address, info.Hardware,
                   info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            Enabled = info.Enabled;
        }

        public ulong Address
        {
            get { return m_address; }
            set { m_address = value; }
        }

        /// <summary>
        /// Shows the address in uppercase hexadecimal, for example 4096 becomes "0x1000". The XML
        /// form stores the same value in decimal.
        /// </summary>
        protected override string GetLocation()
        {
            return "0x" + m_address.ToString("X");
        }

        public override string CanonicalAnchor
        {
            set 
            {
                //nothing;
            }
        }

        /// <summary>
        /// Same version dispatch as the other breakpoint kinds: versions 1 and 2 are read, and
        /// anything else throws.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            int version;
            string name;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyAddressBreakpoint),
                                                            out name, out version))
            {

                switch (version)
                {
                    case 1:
                    {
                        DeserializeVersion1(reader);
                        break;
                    }
                    case 2:
                    {
                        DeserializeVersion2(reader);
                        break;
                    }
                    default:
                    {
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),
                                                                 version.ToString(),
                                                                 reader.Depth);
                    }
                }

                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Version 1 without a filter, version 2 with one.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (BreakpointFilter == null)
            {
                WriteXmlVersion1(writer);
            }
            else
            {
                WriteXmlVersion2(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyAddressBreakpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyAddressBreakpoint), 2);
            WriteXmlCommon(writer);
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The address is written with ulong.ToString in decimal, matching the ulong.Parse in the
        /// deserializers. For example, 4096 is stored as "4096".
        /// </summary>
        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            writer.WriteAttributeString(AddressTag, m_address.ToString());
        }

        /// <summary>
        /// A missing or non-numeric address attribute makes ulong.Parse throw.
        /// </summary>
        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_address = ulong.Parse(reader[AddressTag]);
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_address = ulong.Parse(reader[AddressTag]);
            ReadBaseElements_v2(reader);
        }

        /// <summary>
        /// Copies the address, flags, hit count, condition and enabled state into a new instance.
        /// </summary>
        public override object Clone()
        {
            CyBreakpoint to_return = new CyAddressBreakpoint(m_address, Hardware, Temporary, HitCount, Condition);
            to_return.Enabled = Enabled;
            return to_return;
        }

        private ulong m_address;
    }

    [Guid("76DD8901-7A9E-44d7-843F-53370DADAC03")]
    [CyTypeMapper]
    public class CyFunctionBreakpoint : CyBreakpoint
    {
        public CyFunctionBreakpoint()
            : this(string.Empty, false, false, 0, string.Empty) { }

        public CyFunctionBreakpoint(string function, bool hardware, bool temp, uint hitCount, 
                                    string condition)
            : base(condition, hitCount, temp, hardware)
        {
            m_function = function;
        }

        /// <summary>
        /// Enabled is copied after construction since the base constructor starts every breakpoint
        /// enabled.
        /// </summary>
        public CyFunctionBreakpoint(CyAutoDbgFuncBrkPtInfo info)
            : this(info.FunctionName, info.Hardware,
                   info.Temporary, info.HitCountCondition, info.BreakCondition)
        {
            Enabled = info.Enabled;
        }

        public string Function
        {
            get { return m_function; }
            set { m_function = value; }
        }

        protected override string GetLocation()
        {
            return m_function;
        }

        public override string CanonicalAnchor
        {
            set 
            {
                //nothing
            }
        }
        
        /// <summary>
        /// Reads version 1 or 2, then checks the end element; any other version throws.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            int version;
            string name;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyFunctionBreakpoint),
                                                            out name, out version))
            {

                switch (version)
                {
                    case 1:
                    {
                        DeserializeVersion1(reader);
                        break;
                    }
                    case 2:
                    {
                        DeserializeVersion2(reader);
                        break;
                    }
                    default:
                    {
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),
                                                                 version.ToString(),
                                                                 reader.Depth);
                    }
                }

                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// The presence of a filter decides between version 1 and version 2.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (BreakpointFilter == null)
            {
                WriteXmlVersion1(writer);
            }
            else
            {
                WriteXmlVersion2(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFunctionBreakpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyFunctionBreakpoint), 2);
            WriteXmlCommon(writer);
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The function name is written as given; DeserializeVersion1 and DeserializeVersion2 read
        /// it back unparsed.
        /// </summary>
        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            writer.WriteAttributeString(FunctionNameTag, m_function);
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_function = reader[FunctionNameTag];
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_function = reader[FunctionNameTag];
            ReadBaseElements_v2(reader);
        }

        /// <summary>
        /// Copies the function name, flags, hit count, condition and enabled state.
        /// </summary>
        public override object Clone()
        {
            CyBreakpoint to_return = new CyFunctionBreakpoint(m_function, Hardware, Temporary, HitCount, Condition);
            to_return.Enabled = Enabled;
            return to_return;
        }

        private const string FunctionNameTag = "function";

        private string m_function;
    }

    [CyTypeMapper]
    [Guid("DA1648EB-F713-4789-813B-89E33E3769C0")]
    public class CyWatchpoint : CyBreakpoint
    {
        public CyWatchpoint()
            : this(string.Empty, CyAutoDbgWatchType.BOTH, false, 0, string.Empty) { }

        public CyWatchpoint(string variable, CyAutoDbgWatchType access, bool temp, uint hitCount, string condition)
            : base (condition, hitCount, temp, true)
        {
            m_variable = variable;
            m_access = access;
        }

        public CyWatchpoint(string variable, CyAutoDbgWatchType access, bool hardware, bool temp, uint hitCount, string condition)
            : this(variable, access, temp, hitCount, condition)
        {
            //nothing;
        }

        /// <summary>
        /// WatchType becomes the access type, and Enabled is copied after construction.
        /// </summary>
        public CyWatchpoint(CyAutoDbgWatchPtInfo info)
            : this(info.VariableName, info.WatchType, info.Temporary,
                   info.HitCountCondition, info.BreakCondition)
        {
            Enabled = info.Enabled;
        }

        public string Variable
        {
            get { return m_variable; }
            set { m_variable = value; }
        }

        public CyAutoDbgWatchType AccessType
        {
            get { return m_access; }
            set { m_access = value; }
        }        

        /// <summary>
        /// Appends the access type's enum name in lowercase. For example, variable "count" with
        /// access BOTH gives "count:both".
        /// </summary>
        protected override string GetLocation()
        {
            return m_variable + ":" +
                   m_access.ToString("G").ToLower();
        }

        public override string CanonicalAnchor
        {
            set 
            { 
                //nothing
            }
        }

        /// <summary>
        /// Same dispatch as the other kinds: version 1 or 2, otherwise an exception.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            int version;
            string name;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyWatchpoint),
                                                            out name, out version))
            {

                switch (version)
                {
                    case 1:
                    {
                        DeserializeVersion1(reader);
                        break;
                    }
                    case 2:
                    {
                        DeserializeVersion2(reader);
                        break;
                    }
                    default:
                    {
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),
                                                                 version.ToString(),
                                                                 reader.Depth);
                    }
                }

                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Writes version 2 only when a filter is set.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (BreakpointFilter == null)
            {
                WriteXmlVersion1(writer);
            }
            else
            {
                WriteXmlVersion2(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyWatchpoint), 2);
            WriteXmlCommon(writer);
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }


        /// <summary>
        /// The access type is written as its enum name, which Enum.Parse in the deserializers turns
        /// back into the value. Enum.Parse is case-sensitive here, so the stored text must match
        /// the member name exactly.
        /// </summary>
        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            writer.WriteAttributeString(VariableTag, m_variable);
            writer.WriteAttributeString(AccessTag, m_access.ToString());
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_variable = reader[VariableTag];
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_variable = reader[VariableTag];
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);
            ReadBaseElements_v2(reader);
        }

        /// <summary>
        /// The copy is built through the five-argument constructor, so its Hardware flag starts
        /// true; Enabled is then copied across.
        /// </summary>
        public override object Clone()
        {
            CyBreakpoint to_return = new CyWatchpoint(m_variable, m_access, Temporary, HitCount, Condition);
            to_return.Enabled = Enabled;
            return to_return;
        }

        private const string VariableTag = "variable";
        private const string AccessTag = "access";

        private string m_variable;
        private CyAutoDbgWatchType m_access;
    }

    [Guid("5EB82038-62AA-4242-81CE-871D50758EFA")]
    [CyTypeMapper()]
    public class CyMemoryWatchpoint : CyBreakpoint
    {
        private const string AddressTag = "address";
        private const string AccessTag = "access";
        private const string MaskBitsTag = "mask";

        public CyMemoryWatchpoint()
            : this(0, 0, CyAutoDbgWatchType.BOTH, false, 0, string.Empty) { }

        /// <summary>
        /// The hardware flag passed to the base is true.
        /// </summary>
        public CyMemoryWatchpoint(ulong address, byte ignoreBits, CyAutoDbgWatchType access, bool temp, uint hitCount, string condition)
            : base(condition, hitCount, temp, true)
        {
            m_hardwareAddr = address;
            m_maskBits = ignoreBits;
            m_access = access;
        }

        /// <summary>
        /// The info's HardwareAddress is cast to ulong. MaskBits becomes the ignore-bit count.
        /// </summary>
        public CyMemoryWatchpoint(CyAutoDbgMemWatchPtInfo info)
            : this((ulong)info.HardwareAddress, info.MaskBits, info.WatchType,
                   info.Temporary, info.HitCount, info.Condition)
        {
            Enabled = info.Enabled;
        }

        /// <summary>
        /// Returns the smallest n with 2 to the power n at least size, capped at 64. Tracing size
        /// 5: 1&lt;5 gives 1, 2&lt;5 gives 2, 4&lt;5 gives 3, and 8&lt;5 stops, so the result is 3.
        /// Size 0 or 1 gives 0, and size 8 gives 3. The bit-count test comes first in the
        /// &amp;&amp;, so a shift by 64 is never evaluated.
        /// </summary>
        public static byte GetMaskedIgnoreBits(ulong size)
        {
            byte num_bits = 0;
            for (; num_bits < sizeof(ulong) * 8 && (1UL << num_bits) < size; num_bits++)
            {
            }
            return num_bits;
        }

        /// <summary>
        /// Unlike the base version, this succeeds with the stored address whether or not
        /// BackendData is set.
        /// </summary>
        public override CyErr GetHardwareAddress(out ulong addr)
        {
            addr = HardwareAddress;
            return CyErr.Ok;
        }

        public ulong HardwareAddress
        {
            get { return m_hardwareAddr; }
            set { m_hardwareAddr = value; }
        }

        /// <summary>
        /// Holds the number of low address bits to ignore, as computed by GetMaskedIgnoreBits.
        /// </summary>
        public byte IgnoreBits
        {
            get { return m_maskBits; }
            set { m_maskBits = value; }
        }

        public CyAutoDbgWatchType AccessType
        {
            get { return m_access; }
            set { m_access = value; }
        }

        /// <summary>
        /// Prefers the device's formatted address. When none can be made, the raw address is shown
        /// in decimal, for example 4096 becomes "*4096".
        /// </summary>
        protected override string GetLocation()
        {
            CyDebugAddress debugAddress = TryGetDebugAddress();

            if (debugAddress == null)
            {
                return "*" + m_hardwareAddr;
            }
            return "*" + debugAddress.ToString();
        }

        public override string CanonicalAnchor
        {
            set 
            {
                //nothing
            }
        }

        /// <summary>
        /// Returns null when the plugin, its backend wrapper or the device hardware is missing, or
        /// when the device reports an error. GetLocation then falls back to the raw address.
        /// </summary>
        private CyDebugAddress TryGetDebugAddress()
        {
            CyDebugAddress debugAddress = null;
            GarneZaPlugin plugIn = GarneZaPlugin.GetAppPlugin();
            if (plugIn != null && plugIn.BackendWrapper != null && plugIn.BackendWrapper.DeviceHardware != null)
            {
                ICyDeviceHardware device = (GarneZaPlugin.GetAppPlugin().BackendWrapper)
                        .DeviceHardware;
                // The ulong address is cast to uint. In the default unchecked context, only its
                // low 32 bits reach the device.
                CyErr err = device.CreateAddressFromHardware((uint)m_hardwareAddr, out debugAddress);
                if (err.IsNotOk)
                {
                    debugAddress = null;
                }
            }
            return debugAddress;
        }

        /// <summary>
        /// Reads version 1 or 2, then checks the end element name; other versions throw.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            int version;
            string name;
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyMemoryWatchpoint),
                                                            out name, out version))
            {

                switch (version)
                {
                    case 1:
                    {
                        DeserializeVersion1(reader);
                        break;
                    }
                    case 2:
                    {
                        DeserializeVersion2(reader);
                        break;
                    }
                    default:
                    {
                        throw new CyXmlIllFormedVersionException(GetType().ToString(),
                                                                 version.ToString(),
                                                                 reader.Depth);
                    }
                }

                CyXmlSerializableTools.CheckEndElement(reader, name);
                CyXmlSerializableTools.ReadToContent(reader);
            }
        }

        /// <summary>
        /// Version 1 without a filter, version 2 with one.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (BreakpointFilter == null)
            {
                WriteXmlVersion1(writer);
            }
            else
            {
                WriteXmlVersion2(writer);
            }
        }

        private void WriteXmlVersion1(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyMemoryWatchpoint), 1);
            WriteXmlCommon(writer);
            writer.WriteEndElement();
        }

        private void WriteXmlVersion2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyMemoryWatchpoint), 2);
            WriteXmlCommon(writer);
            WriteBaseElements_v2(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The address and mask are written in decimal and the access type as its enum name,
        /// matching the parse calls in the deserializers. A mask above 255 cannot occur, since the
        /// field is a byte and byte.Parse rejects larger values.
        /// </summary>
        private void WriteXmlCommon(XmlWriter writer)
        {
            WriteBaseAttributes(writer);
            writer.WriteAttributeString(AddressTag, m_hardwareAddr.ToString());
            writer.WriteAttributeString(MaskBitsTag, m_maskBits.ToString());
            writer.WriteAttributeString(AccessTag, m_access.ToString());
        }

        private void DeserializeVersion1(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_hardwareAddr = ulong.Parse(reader[AddressTag]);
            m_maskBits = byte.Parse(reader[MaskBitsTag]);
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);            
        }

        private void DeserializeVersion2(XmlReader reader)
        {
            ReadBaseAttributes(reader);
            m_hardwareAddr = ulong.Parse(reader[AddressTag]);
            m_maskBits = byte.Parse(reader[MaskBitsTag]);
            m_access = (CyAutoDbgWatchType)Enum.Parse(typeof(CyAutoDbgWatchType), reader[AccessTag]);
            ReadBaseElements_v2(reader);
        }

        /// <summary>
        /// Copies the address, ignore bits, access type, temporary flag, hit count, condition and
        /// enabled state into a new instance.
        /// </summary>
        public override object Clone()
        {
            CyBreakpoint to_return = new CyMemoryWatchpoint(m_hardwareAddr, m_maskBits, m_access, Temporary, HitCount, Condition);
            to_return.Enabled = Enabled;
            return to_return;
        }

        private ulong m_hardwareAddr;
        private byte m_maskBits;
        private CyAutoDbgWatchType m_access;
    }
}
