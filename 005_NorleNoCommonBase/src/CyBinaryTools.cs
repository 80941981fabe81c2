/*
 * Encodes and decodes a tagged binary format on a Stream. Every value begins with a one-byte tag
 * from the constants below, followed by a payload in BitConverter's byte order, which follows the
 * machine's endianness. Write* methods emit the tag and the payload. Read* methods skip the tag
 * without checking it. Get*FromStream methods expect the tag to be consumed already, so readers
 * must be called in the same order the writers were. Type references are written in full once,
 * then only as an index. The writer keeps these in a caller-owned list and the reader rebuilds
 * them as a dictionary, so both sides must meet type entries in the same order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;

namespace NorleNo.Common.Base
{
    public static class CyBinaryTools
    {
        /// <summary>
        /// These tag values are written into the stream, so changing any of them makes previously
        /// written data unreadable.
        /// </summary>
        public const byte UNKNOWNTYPE_BINVALUE = 0;
        public const byte STRING_BINVALUE = 1;
        public const byte UINT_BINVALUE = 2;
        public const byte INT_BINVALUE = 3;
        public const byte SBYTE_BINVALUE = 4;
        public const byte BYTE_BINVALUE = 5;
        public const byte CHAR_BINVALUE = 6;
        public const byte SHORT_BINVALUE = 7;
        public const byte USHORT_BINVALUE = 8;
        public const byte LONG_BINVALUE = 9;
        public const byte ULONG_BINVALUE = 10;
        public const byte DECIMAL_BINVALUE = 11;
        public const byte BOOL_BINVALUE = 12;
        public const byte FLOAT_BINVALUE = 13;
        public const byte DOUBLE_BINVALUE = 14;

        /// <summary>
        /// GetPrimitiveFromStream handles none of the tags from here on. GetCyTypeInfo accepts
        /// CLASSTYPE, TYPE and V as name-based type entries, and CLASSTYPEGUID and GUID as
        /// GUID-based ones.
        /// </summary>
        public const byte ENUM_BINVALUE = 15;
        public const byte CYINSTANCEDESC_BINVALUE = 16;
        public const byte CYCLASSDESC_BINVALUE = 17;
        public const byte CYINST_BINVALUE = 18;
        public const byte NULLOBJECT_BINVALUE = 19;
        public const byte CLASSTYPE_BINVALUE = 20;
        public const byte CLASSTYPEGUID_BINVALUE = 21;
        public const byte GUID_BINVALUE = 22;
        public const byte TYPE_BINVALUE = 23;
        public const byte V_BINVALUE = 24;
        public const byte GENERICINFO_BINVALUE = 25;
        public const byte PVTARRAYLIST_BINVALUE = 26;
        // sizeof(Guid)
        public const byte GUID_SIZE = 16;

        /// <summary>
        /// On the first occurrence of t this writes the tag, an INT-tagged index and a
        /// STRING-tagged assembly-qualified name. Later occurrences write only the tag and the
        /// index. Example: with an empty list, writing typeof(int) emits tag, index 0 and the name,
        /// leaving the list as [int]; writing it again emits tag and index 0. GetCyTypeInfo reads
        /// this back when the tag is CLASSTYPE, TYPE or V.
        /// </summary>
        public static void WriteTypeInfo(Stream stream, List<Type> knownTypes, byte binType, Type t)
        {
            int myPos = knownTypes.IndexOf(t);
            stream.WriteByte(binType);
            if (myPos == -1)
            {
                // The new index is the count before Add, so indices run densely from 0, matching
                // the keys the reader stores.
                myPos = knownTypes.Count;
                knownTypes.Add(t);
                WriteInt(stream, myPos);
                WriteString(stream, t.AssemblyQualifiedName);
            }
            else
                WriteInt(stream, myPos);
        }

        /// <summary>
        /// Same indexing scheme as WriteTypeInfo, but the first occurrence carries the 16 raw bytes
        /// of t.GUID instead of a name. GetCyTypeInfo only reads it back when binType is
        /// CLASSTYPEGUID or GUID.
        /// </summary>
        public static void WriteCyTypeInfo(Stream stream, List<Type> knownTypes, byte binType, Type t)
        {
            int myPos = knownTypes.IndexOf(t);
            stream.WriteByte(binType);
            if (myPos == -1)
            {
                myPos = knownTypes.Count;
                knownTypes.Add(t);
                WriteInt(stream, myPos);
                byte[] dat = t.GUID.ToByteArray();
                stream.Write(dat, 0, GUID_SIZE);
            }
            else
                WriteInt(stream, myPos);
        }
        
        /// <summary>
        /// Dispatches on the exact runtime type, so an enum value matches none of these branches
        /// even if its underlying type is int. A null o throws at GetType. Each branch writes its
        /// own tag via the typed writer.
        /// </summary>
        public static bool WritePrimitive(Stream stream, object o)
        {
            bool ret = true;
            Type t = o.GetType();
            if (t == typeof(string))
            {
                CyBinaryTools.WriteString(stream, o.ToString());
                return ret;
            }
            if (t == typeof(uint))
            {
                CyBinaryTools.WriteUInt(stream, (uint)o);
                return ret;
            }
            if (t == typeof(int))
            {
                CyBinaryTools.WriteInt(stream, (int)o);
                return ret;
            }
            if (t == typeof(sbyte))
            {
                CyBinaryTools.WriteSByte(stream, (sbyte)o);
                return ret;
            }
            if (t == typeof(byte))
            {
                CyBinaryTools.WriteByte(stream, (byte)o);
                return ret;
            }
            if (t == typeof(char))
            {
                CyBinaryTools.WriteChar(stream, (char)o);
                return ret;
            }
            if (t == typeof(short))
            {
                CyBinaryTools.WriteShort(stream, (short)o);
                return ret;
            }
            if (t == typeof(ushort))
            {
                CyBinaryTools.WriteUShort(stream, (ushort)o);
                return ret;
            }
            if (t == typeof(long))
            {
                CyBinaryTools.WriteLong(stream, (long)o);
                return ret;
            }
            if (t == typeof(ulong))
            {
                CyBinaryTools.WriteULong(stream, (ulong)o);
                return ret;
            }
            if (t == typeof(decimal))
            {
                CyBinaryTools.WriteDecimal(stream, (decimal)o);
                return ret;
            }
            if (t == typeof(bool))
            {
                CyBinaryTools.WriteBool(stream, (bool)o);
                return ret;
            }
            if (t == typeof(float))
            {
                CyBinaryTools.WriteFloat(stream, (float)o);
                return ret;
            }
            if (t == typeof(double))
            {
                CyBinaryTools.WriteDouble(stream, (double)o);
                return ret;
            }
            // No byte has been written when false is returned, so the caller can still write the
            // value some other way.
            ret = false;
            return ret;
        }
        /// <summary>
        /// Fixed-size writers all follow one pattern: the tag, then exactly sizeof(type) bytes from
        /// BitConverter, which GetPrimitiveFromStream reads back with a matching Get*FromStream.
        /// </summary>
        public static void WriteDouble(Stream stream, double p)
        {
            stream.WriteByte(DOUBLE_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(double));
        }
        public static void WriteFloat(Stream stream, float p)
        {
            stream.WriteByte(FLOAT_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(float));
        }
        /// <summary>
        /// BitConverter encodes a bool as a single byte, 1 for true and 0 for false.
        /// </summary>
        public static void WriteBool(Stream stream, bool p)
        {
            stream.WriteByte(BOOL_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(bool));
        }
        /// <summary>
        /// A decimal goes out as the DECIMAL tag followed by a complete STRING-tagged string. Both
        /// ToString here and Decimal.Parse on the read side use the current culture, so the value
        /// round-trips when both sides share culture settings.
        /// </summary>
        public static void WriteDecimal(Stream stream, decimal p)
        {
            stream.WriteByte(DECIMAL_BINVALUE);
            string s = p.ToString();
            WriteString(stream, s);
        }
        public static void WriteULong(Stream stream, ulong p)
        {
            stream.WriteByte(ULONG_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(ulong));
        }
        public static void WriteLong(Stream stream, long p)
        {
            stream.WriteByte(LONG_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(long));
        }
        public static void WriteUShort(Stream stream, ushort p)
        {
            stream.WriteByte(USHORT_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(ushort));
        }
        public static void WriteShort(Stream stream, short p)
        {
            stream.WriteByte(SHORT_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, sizeof(short));
        }
        /// <summary>
        /// A char is written as its two-byte UTF-16 code unit.
        /// </summary>
        public static void WriteChar(Stream stream, char p)
        {
            stream.WriteByte(CHAR_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, 2);
        }
        public static void WriteByte(Stream stream, byte p)
        {
            stream.WriteByte(BYTE_BINVALUE);
            stream.WriteByte(p);
        }
        /// <summary>
        /// Exactly one byte follows the tag, and GetSByteFromStream casts it back to sbyte.
        /// </summary>
        public static void WriteSByte(Stream stream, sbyte p)
        {
            stream.WriteByte(SBYTE_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, 1);
        }
        public static void WriteInt(Stream stream, int p)
        {
            stream.WriteByte(INT_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, 4);
        }
        public static void WriteUInt(Stream stream, uint p)
        {
            stream.WriteByte(UINT_BINVALUE);
            byte[] b = BitConverter.GetBytes(p);
            stream.Write(b, 0, 4);
        }
        /// <summary>
        /// Layout is the STRING tag, a 4-byte untagged length counted in bytes rather than chars,
        /// then UTF-16 little-endian bytes with no byte-order mark. Example: "ab" gives tag 1,
        /// length 4, then bytes 61 00 62 00. GetStringFromStream reads the length with
        /// GetIntFromStream, which also expects no tag.
        /// </summary>
        public static void WriteString(Stream stream, string str)
        {
            stream.WriteByte(STRING_BINVALUE);
            UnicodeEncoding unicode = new UnicodeEncoding();
            byte[] encoded = unicode.GetBytes(str);
            byte[] size = BitConverter.GetBytes(encoded.Length);
            stream.Write(size, 0, 4); // start off with 4 bytes
            stream.Write(encoded, 0, encoded.Length);
        }
        /// <summary>
        /// At end of stream ReadByte returns -1, which casts to 255. No case matches 255, so the
        /// result is false with o null.
        /// </summary>
        public static bool ReadPrimitive(Stream stream, out object o)
        {
            byte type = (byte)stream.ReadByte();
            return GetPrimitiveFromStream(stream, type, out o);
        }
        /// <summary>
        /// The tag must already be consumed. An unknown tag returns false and reads nothing
        /// further.
        /// </summary>
        public static bool GetPrimitiveFromStream(Stream stream, byte type, out object o)
        {
            bool ret = true;
            switch (type)
            {
                case STRING_BINVALUE:
                    o = GetStringFromStream(stream);
                    break;
                case UINT_BINVALUE:
                    o = GetUIntFromStream(stream);
                    break;
                case INT_BINVALUE:
                    o = GetIntFromStream(stream);
                    break;
                case SBYTE_BINVALUE:
                    o = GetSByteFromStream(stream);
                    break;
                case BYTE_BINVALUE:
                    o = GetByteFromStream(stream);
                    break;
                case CHAR_BINVALUE:
                    o = (char)GetCharFromStream(stream);
                    break;
                case SHORT_BINVALUE:
                    o = (short)GetShortFromStream(stream);
                    break;
                case USHORT_BINVALUE:
                    o = GetUShortFromStream(stream);
                    break;
                case LONG_BINVALUE:
                    o = (long)GetLongFromStream(stream);
                    break;
                case ULONG_BINVALUE:
                    o = (ulong)GetULongFromStream(stream);
                    break;
                case DECIMAL_BINVALUE:
                    o = GetDecimalFromStream(stream);
                    break;
                case BOOL_BINVALUE:
                    o = GetBoolFromStream(stream);
                    break;
                case FLOAT_BINVALUE:
                    o = (float)GetFloatFromStream(stream);
                    break;
                case DOUBLE_BINVALUE:
                    o = (double)GetDoubleFromStream(stream);
                    break;
                default:
                    ret = false;
                    o = null;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reads count bytes into buffer, calling Read until they are all there or the stream ends.
        /// </summary>
        internal static void ReadAll(Stream stream, byte[] buffer, int count)
        {
            int offset = 0;
            while (offset < count)
            {
                int n = stream.Read(buffer, offset, count - offset);
                // When the stream ends early the loop stops, and the unfilled tail of buffer stays
                // zero. Callers convert that buffer without checking, so a truncated int reads as
                // its available low bytes padded with zeros.
                if (n <= 0) break;
                offset += n;
            }
        }

        static double GetDoubleFromStream(Stream stream)
        {
            byte[] dat = new byte[8];
            ReadAll(stream, dat, 8);
            return BitConverter.ToDouble(dat, 0);
        }
        static float GetFloatFromStream(Stream stream)
        {
            byte[] dat = new byte[4];
            ReadAll(stream, dat, 4);
            return BitConverter.ToSingle(dat, 0);
        }
        /// <summary>
        /// The tag byte is discarded without being checked against BOOL_BINVALUE.
        /// </summary>
        public static bool ReadBool(Stream stream)
        {
            stream.ReadByte(); // must be there
            return GetBoolFromStream(stream);
        }
        public static bool GetBoolFromStream(Stream stream)
        {
            byte[] dat = new byte[1];
            ReadAll(stream, dat, 1);
            return BitConverter.ToBoolean(dat, 0);
        }
        static decimal GetDecimalFromStream(Stream stream)
        {
            // ReadString consumes the STRING tag that WriteDecimal wrote inside the decimal entry.
            string s = ReadString(stream);
            return Decimal.Parse(s);
        }
        static ulong GetULongFromStream(Stream stream)
        {
            byte[] dat = new byte[8];
            ReadAll(stream, dat, 8);
            return BitConverter.ToUInt64(dat, 0);
        }
        static long GetLongFromStream(Stream stream)
        {
            byte[] dat = new byte[8];
            ReadAll(stream, dat, 8);
            return BitConverter.ToInt64(dat, 0);
        }
        static ushort GetUShortFromStream(Stream stream)
        {
            byte[] dat = new byte[2];
            ReadAll(stream, dat, 2);
            return BitConverter.ToUInt16(dat, 0);
        }
        static short GetShortFromStream(Stream stream)
        {
            byte[] dat = new byte[2];
            ReadAll(stream, dat, 2);
            return BitConverter.ToInt16(dat, 0);
        }
        static char GetCharFromStream(Stream stream)
        {
            byte[] dat = new byte[2];
            ReadAll(stream, dat, 2);
            return BitConverter.ToChar(dat, 0);
        }
        /// <summary>
        /// At end of stream ReadByte returns -1, which becomes 255 here and -1 in
        /// GetSByteFromStream.
        /// </summary>
        static byte GetByteFromStream(Stream stream)
        {
            int i = stream.ReadByte();
            return (byte)i;
        }
        static sbyte GetSByteFromStream(Stream stream)
        {
            int i = stream.ReadByte();
            return (sbyte)i;
        }
        static uint GetUIntFromStream(Stream stream)
        {
            byte[] dat = new byte[4];
            ReadAll(stream, dat, 4);
            return BitConverter.ToUInt32(dat, 0);
        }
        public static string ReadString(Stream stream)
        {
            stream.ReadByte();
            return GetStringFromStream(stream);
        }

        static string GetStringFromStream(Stream stream)
        {
            // The size is a byte count, so "ab" arrives as 4 and decodes to two chars.
            int stringSize = GetIntFromStream(stream);
            byte[] readIn = new byte[stringSize];
            ReadAll(stream, readIn, stringSize);
            UnicodeEncoding uni = new UnicodeEncoding();
            return uni.GetString(readIn);
        }
        public static int ReadInt(Stream stream)
        {
            stream.ReadByte();
            return GetIntFromStream(stream);
        }
        static int GetIntFromStream(Stream stream)
        {
            byte[] readInt = new byte[4];
            ReadAll(stream, readInt, 4);
            return BitConverter.ToInt32(readInt, 0);
        }
        public static uint ReadUInt(Stream stream)
        {
            stream.ReadByte();
            return GetUIntFromStream(stream);
        }
        /// <summary>
        /// Reads back entries written by WriteTypeInfo and WriteCyTypeInfo, caching each resolved
        /// type under its stream index. For any other tag it returns null after consuming only the
        /// tag byte.
        /// </summary>
        internal static Type GetCyTypeInfo(Stream stream, Dictionary<int, Type> knownTypes, CyTypeMapper mapper)
        {
            byte objectTypeType = (byte)stream.ReadByte();
            if ((objectTypeType == CLASSTYPE_BINVALUE) ||
                (objectTypeType == TYPE_BINVALUE) ||
                (objectTypeType == V_BINVALUE))
            {
                int readIndex = ReadInt(stream);
                Type theType;
                if (!knownTypes.TryGetValue(readIndex, out theType))
                {
                    string cls = ReadString(stream);
                    // Type.GetType returns null for a name it cannot resolve. That null is cached,
                    // so later references to the same index also yield null.
                    theType = Type.GetType(cls);
                    knownTypes.Add(readIndex, theType);
                }
                return theType;
            }
            else if ((objectTypeType == CLASSTYPEGUID_BINVALUE) || (objectTypeType == GUID_BINVALUE))
            {
                int position = ReadInt(stream);
                Type ret;
                if (!knownTypes.TryGetValue(position, out ret))
                {
                    byte[] rawGuid = new byte[GUID_SIZE];
                    ReadAll(stream, rawGuid, GUID_SIZE);
                    Guid g = new Guid(rawGuid);
                    // The mapper's result is cached, so MapType runs at most once per index within
                    // one knownTypes dictionary.
                    ret = mapper.MapType(g);
                    knownTypes.Add(position, ret);
                }
                return ret;
            }
            return null;
        }
        /// <summary>
        /// Writes a class header: 16 untagged GUID bytes, a STRING-tagged type description, then an
        /// INT-tagged version. The type must declare exactly one GuidAttribute directly, since
        /// inherited attributes are not counted. Otherwise it throws before anything is written.
        /// </summary>
        public static void WriteTypeStart(Stream stream, Type theType, int version)
        {

            object[] att = theType.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
            if (att.Length != 1) throw new CyXmlInvalidGuidAttr();

            byte[] rawGuid = theType.GUID.ToByteArray();
            stream.Write(rawGuid, 0, GUID_SIZE);
            // Write the class description
            WriteString(stream, theType.ToString());
            // Write the Version
            WriteInt(stream, version);
        }
        /// <summary>
        /// Mirrors WriteTypeStart. The GUID read must equal theType.GUID or
        /// CySerializationException is thrown. The description is read and discarded, and when the
        /// method returns at all it returns true.
        /// </summary>
        internal static bool ReadTypeStart(Stream stream, Type theType, out int version)
        {
            // Make sure the GUIDs are the same
            object[] att = theType.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
            if (att.Length != 1) throw new CySerializationException("GUID attribute not found");

            byte[] rawGuid = new byte[GUID_SIZE];
            ReadAll(stream, rawGuid, GUID_SIZE);
            Guid g = new Guid(rawGuid);

            if (!theType.GUID.Equals(g))
            {
                string error = string.Format("Unknown GUID found. Expected {0}, but got {1}.",
                    theType.GUID.ToString(),
                    g.ToString());
                throw new CySerializationException(error);
            }

            // Read the class description
            ReadString(stream);

            // Read the version
            version = ReadInt(stream);
            return true;
        }
    }
}
