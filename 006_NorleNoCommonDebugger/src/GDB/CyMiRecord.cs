using System;
using System.Collections.Generic;
using System.Text;

namespace NorleNo.Common.Debugger.GDB
{
    /// <summary>
    /// One output record of GDB's machine interface, e.g. ^done,frame={level="0",addr="0x150"} or
    /// *stopped,reason="breakpoint-hit",...: its class ("done", "stopped", ...) and its results.
    /// A value is a string, a CyMiRecord (tuple {...}) or a List&lt;object&gt; (list [...]).
    /// </summary>
    public class CyMiRecord
    {
        private readonly List<KeyValuePair<string, object>> m_results = new List<KeyValuePair<string, object>>();

        private CyMiRecord()
        {
            Class = String.Empty;
        }

        public String Class { get; private set; }

        public IList<KeyValuePair<string, object>> Results
        {
            get { return m_results; }
        }

        /// <summary>
        /// The value of the first result named name, or null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                foreach (KeyValuePair<string, object> result in m_results)
                {
                    if (result.Key == name)
                    {
                        return result.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The string value of the result, or def when it is missing or not a string.
        /// </summary>
        public string GetString(string name, string def = null)
        {
            return this[name] as string ?? def;
        }

        public CyMiRecord GetTuple(string name)
        {
            return this[name] as CyMiRecord;
        }

        /// <summary>
        /// The list value of the result; an empty list when missing.
        /// </summary>
        public IList<object> GetList(string name)
        {
            return this[name] as IList<object> ?? new List<object>();
        }

        /// <summary>
        /// A number given as decimal or 0x hex text, or def.
        /// </summary>
        public UInt64 GetNumber(string name, UInt64 def = 0)
        {
            UInt64 value;
            return CyRadixConverter.TryParseUnsignedInt(GetString(name), out value) ? value : def;
        }

        /// <summary>
        /// Parses a record line without its token: a prefix character (^ * + =) or none, the class,
        /// then comma-separated results.
        /// </summary>
        public static CyMiRecord Parse(string line)
        {
            CyMiRecord record = new CyMiRecord();
            int pos = 0;
            if (line.Length > 0 && "^*+=".IndexOf(line[0]) >= 0)
            {
                pos = 1;
            }
            int start = pos;
            while (pos < line.Length && line[pos] != ',')
            {
                pos++;
            }
            record.Class = line.Substring(start, pos - start);
            while (pos < line.Length && line[pos] == ',')
            {
                pos++;
                record.m_results.Add(ParseResult(line, ref pos));
            }
            return record;
        }

        private static KeyValuePair<string, object> ParseResult(string text, ref int pos)
        {
            int start = pos;
            while (pos < text.Length && text[pos] != '=')
            {
                pos++;
            }
            string name = text.Substring(start, pos - start);
            pos++;
            return new KeyValuePair<string, object>(name, ParseValue(text, ref pos));
        }

        private static object ParseValue(string text, ref int pos)
        {
            if (pos >= text.Length)
            {
                return String.Empty;
            }
            char c = text[pos];
            if (c == '"')
            {
                return ParseString(text, ref pos);
            }
            if (c == '{')
            {
                CyMiRecord tuple = new CyMiRecord();
                pos++;
                while (pos < text.Length && text[pos] != '}')
                {
                    tuple.m_results.Add(ParseResult(text, ref pos));
                    if (pos < text.Length && text[pos] == ',')
                    {
                        pos++;
                    }
                }
                pos++;
                return tuple;
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                pos++;
                while (pos < text.Length && text[pos] != ']')
                {
                    // A list holds values or results (name=value); of a result only the value is kept.
                    if (text[pos] == '"' || text[pos] == '{' || text[pos] == '[')
                    {
                        list.Add(ParseValue(text, ref pos));
                    }
                    else
                    {
                        list.Add(ParseResult(text, ref pos).Value);
                    }
                    if (pos < text.Length && text[pos] == ',')
                    {
                        pos++;
                    }
                }
                pos++;
                return list;
            }
            int begin = pos;
            while (pos < text.Length && text[pos] != ',' && text[pos] != '}' && text[pos] != ']')
            {
                pos++;
            }
            return text.Substring(begin, pos - begin);
        }

        /// <summary>
        /// A C string with its escapes resolved.
        /// </summary>
        public static string ParseString(string text, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            pos++;
            while (pos < text.Length && text[pos] != '"')
            {
                char c = text[pos++];
                if (c == '\\' && pos < text.Length)
                {
                    c = text[pos++];
                    switch (c)
                    {
                        case 'n': c = '\n'; break;
                        case 't': c = '\t'; break;
                        case 'r': c = '\r'; break;
                        case '0': case '1': case '2': case '3':
                            {
                                // Octal escape of up to three digits.
                                int value = c - '0';
                                for (int i = 0; i < 2 && pos < text.Length && text[pos] >= '0' && text[pos] <= '7'; i++)
                                {
                                    value = value * 8 + (text[pos++] - '0');
                                }
                                c = (char)value;
                                break;
                            }
                    }
                }
                sb.Append(c);
            }
            pos++;
            return sb.ToString();
        }
    }
}
