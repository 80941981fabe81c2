/*
 * Validates the attributes of a loaded control file against an attribute table text file, which
 * gives each attribute's type and, for enums, its legal values. Check loads the table through the
 * nested AttrTableReader on first use. The reader feeds each parsed line back into AddAttrType and
 * AddAttrValue, which build a list of entries. Check then compares every attribute line of the
 * control file with the entry of the same name, ignoring case. Problems are logged through the
 * control file's log and returned as CyErr values, and the load state is kept so the table is read
 * at most once per checker. GetIntEnumValue uses the same entries to turn an enum or boolean value
 * into its position in the legal-value list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// This class oversees the checking of a control file.
    /// This checks that the attributes in the file match the required types that are
    /// defined in the attribute table file.  The intent of this check is to detect
    /// control files that have been saved by the PrivoNo designer that are damaged -- that is,
    /// have been saved by designer simply ignoring attribute values that are not in the
    /// expected type.
    /// </summary>
    public class CyControlFileChecker
    {
        /// <summary>
        /// The control file being checked. Its Log receives every error that this class and its
        /// reader log, so the reader's constructor reads it as well.
        /// </summary>
        private CyControlFile m_controlFile;
        private string m_attrTabFilename;
        /// <summary>
        /// One entry per distinct attribute name in the table, in table order. A name that differs
        /// only in case from an existing one reuses that entry, because FindAttrType ignores case.
        /// </summary>
        private CyVector<CyControlFileChkEntry> m_entries = new CyVector<CyControlFileChkEntry>();

        private enum AttrFileState
        {
            LoadOk,
            NotYetLoaded,
            LoadFailed
        }
        /// <summary>
        /// Moves from NotYetLoaded to LoadOk or LoadFailed on the first ReadDataFile call and stays
        /// there, so a table that failed to load is not read again.
        /// </summary>
        private AttrFileState m_attrFileState = AttrFileState.NotYetLoaded;

        public CyControlFileChecker(CyControlFile cf, string attributeTableFilename)
        {
            m_controlFile = cf;
            m_attrTabFilename = attributeTableFilename;
        }

        /// <summary>
        /// Returns the load error if the table cannot be read. Otherwise it checks every attribute
        /// and keeps only the first failure, but it still goes on so each bad attribute gets its
        /// own log entry. A control file with no attributes returns OK.
        /// </summary>
        public CyErr Check()
        {
            CyErr err = ReadDataFile();
            if (err.IsNotOK)
            {
                return err;
            }

            for (int i = 0; i < m_controlFile.AttributeCount; ++i)
            {
                CyErr cerr = CheckAttribute(m_controlFile[i]);
                if (cerr.IsNotOK && err.IsOk)
                {
                    err = cerr;
                }
            }

            return err;
        }

        public CyControlFile ControlFile
        {
            get { return m_controlFile; }
        }

        internal string AttrTabFilename
        {
            get { return m_attrTabFilename; }
        }

        protected CyErr ReadDataFile()
        {
            if (m_attrFileState == AttrFileState.LoadOk)
            {
                return CyErr.OK;
            }

            if (m_attrFileState == AttrFileState.LoadFailed)
            {
                // Reached on every call after a failed load; this error is returned without being
                // logged.
                return new CyErr(-1, "Already failed to load data file.");
            }

            // Setting the failure state before reading means a reader error leaves the state at
            // LoadFailed, so later calls get the error above instead of a second read.
            m_attrFileState = AttrFileState.LoadFailed;    // assume failure...
            AttrTableReader rdr = new AttrTableReader(this);
            CyErr err;
            if ((err = rdr.Read(m_attrTabFilename)).IsOk)
            {
                m_attrFileState = AttrFileState.LoadOk;
                return err;
            }

            return err;
        }

        /// <summary>
        /// Logs error 18 with the file name, line number, attribute name and the expected type
        /// word, and returns the logged error.
        /// </summary>
        private static CyErr HandleBadAttrType(CyControlFile cf, CyControlFileAttributeLine attr, string type)
        {
            return cf.Log.LogError(new CyErr(18,
                "{0}: {1}: bad attribute type for '{2}' - expected type '{3}'", cf.Filename, attr.Number, attr.Name, type));
        }

        /// <summary>
        /// Error 19 means the attribute has the right type but its value is not in the entry's
        /// legal list.
        /// </summary>
        private static CyErr HandleBadAttrValue(CyControlFile cf, CyControlFileAttributeLine attr)
        {
            return cf.Log.LogError(new CyErr(19,
                "{0}: {1}: bad attribute value for '{2}'", cf.Filename, attr.Number, attr.Name));
        }

        /// <summary>
        /// Unknown names give error 17. Integer and string entries check only the line's type.
        /// Boolean and enum entries also need an enum-typed line whose value is legal: booleans
        /// look up EnumValue and enums look up StringValue.
        /// </summary>
        protected CyErr CheckAttribute(CyControlFileAttributeLine attr)
        {
            CyErr err = CyErr.OK;

            CyControlFileChkEntry entry = FindAttrType(attr.Name);
            if (entry == null)
            {
                err = m_controlFile.Log.LogError(new CyErr(17,
                    "{0}: invalid attribute {1}", m_controlFile.Filename, attr.Name));
            }
            else
            {
                // AddAttrType never stores an entry of type Error, so these four cases cover every
                // entry FindAttrType can return.
                switch (entry.Type)
                {
                    case CyControlFileChkEntry.CETypes.Integer:
                        if (attr.AttrType != CyControlFileAttributeLine.AttrTypes.Integer)
                        {
                            err = HandleBadAttrType(m_controlFile, attr, "integer");
                        }
                        break;
                    case CyControlFileChkEntry.CETypes.Boolean:
                        // A boolean attribute is written as an enum-typed line. With no listed
                        // values its legal values become false and true, matched ignoring case
                        // (see CheckValueOffset).
                        if (attr.AttrType != CyControlFileAttributeLine.AttrTypes.Enum)
                        {
                            err = HandleBadAttrType(m_controlFile, attr, "boolean");
                        }
                        else
                        {
                            if (!entry.CheckValue(attr.EnumValue))
                            {
                                err = HandleBadAttrValue(m_controlFile, attr);
                            }
                        }
                        break;
                    case CyControlFileChkEntry.CETypes.String:
                        if (attr.AttrType != CyControlFileAttributeLine.AttrTypes.String)
                        {
                            err = HandleBadAttrType(m_controlFile, attr, "string");
                        }
                        break;
                    case CyControlFileChkEntry.CETypes.Enum:
                        if (attr.AttrType != CyControlFileAttributeLine.AttrTypes.Enum)
                        {
                            err = HandleBadAttrType(m_controlFile, attr, "enum");
                        }
                        else
                        {
                            if (!entry.CheckValue(attr.StringValue))
                            {
                                err = HandleBadAttrValue(m_controlFile, attr);
                            }
                        }
                        break;
                }
            }

            return err;
        }

        /// <summary>
        /// A new name becomes an entry only if its type word is one StrToType accepts; otherwise
        /// error 11 is logged and nothing is added. A name already present is not replaced.
        /// VerifyType returns an unlogged "Type mismatch" error if the new type differs, else OK.
        /// </summary>
        protected CyErr AddAttrType(string name, string type)
        {
            CyControlFileChkEntry e = FindAttrType(name);
            if (e == null)
            {
                e = new CyControlFileChkEntry(name, type);
                if (e.Type == CyControlFileChkEntry.CETypes.Error)
                {
                    return m_controlFile.Log.LogError(new CyErr(11, "Error in attribute table {0}: type {1} is not valid", m_attrTabFilename, type));
                }
                m_entries.Add(e);
                return CyErr.OK;
            }

            return e.VerifyType(type);
        }

        /// <summary>
        /// Values are appended in table order and duplicates are kept. A value's position is what
        /// GetIntEnumValue returns, so that order matters. A name with no entry yet is logged as
        /// error 11.
        /// </summary>
        protected CyErr AddAttrValue(string name, string value)
        {
            CyControlFileChkEntry e = FindAttrType(name);
            if (e == null)
            {
                return m_controlFile.Log.LogError(new CyErr(11, "Error in attribute table {0}: type {1} does not exist", m_attrTabFilename, name));
            }

            e.AddLegalValue(value);
            return CyErr.OK;
        }

        /// <summary>
        /// Both sides are lowercased with the invariant culture, so "Mode" and "MODE" find the same
        /// entry. Callers treat a null result as "no such name".
        /// </summary>
        protected CyControlFileChkEntry FindAttrType(string name)
        {
            return m_entries.Find(
                delegate(CyControlFileChkEntry e)
                {
                    return (0 == (e.Name.ToLowerInvariant().CompareTo(name.ToLowerInvariant())));
                }
            );
        }

        /// <summary>
        /// Returns -1 when the name is unknown, when its entry is not enum or boolean, or when the
        /// value is not listed. Otherwise it returns the zero-based position of EnumValue in the
        /// legal list. Example: values Fast then Slow give 1 for "slow", and a boolean with no
        /// listed values gives 0 for false and 1 for true.
        /// </summary>
        internal int GetIntEnumValue(CyControlFileAttributeLine attr)
        {
            CyControlFileChkEntry e = FindAttrType(attr.Name);
            if (e == null || e.Type != CyControlFileChkEntry.CETypes.Enum && e.Type != CyControlFileChkEntry.CETypes.Boolean)
            {
                return -1;
            }

            return e.CheckValueOffset(attr.EnumValue);
        }

        /**************/
        /* AttrTableReader
        /* This inner class handles the reading of the attribute table.
        /* (There's no point in leaving this in its own file when it's coupled so tightly to the checker.)
        /**************/
        protected class AttrTableReader
        {
            CyControlFileChecker m_checker;
            ICyControlFileLog m_log;
            string m_filename;
            /// <summary>
            /// Counts every physical line read, blank and comment lines included, so error messages
            /// point at the real line in the table.
            /// </summary>
            int m_nLineNumber;

            /// <summary>
            /// Takes its log from the checker's control file, so the checker must already hold that
            /// file.
            /// </summary>
            public AttrTableReader(CyControlFileChecker chk)
            {
                m_checker = chk;
                m_log = m_checker.ControlFile.Log;
            }

            /// <summary>
            /// FileNotFoundException is caught before IOException because it derives from it. Each
            /// open failure is logged with its own code (2 not found, 4 security, 5 other I/O, -1
            /// anything else), and nothing is read.
            /// </summary>
            public CyErr Read(string filename)
            {
                FileStream inp;

                try
                {
                    inp = new FileStream(filename, FileMode.Open, FileAccess.Read);
                }
                catch (FileNotFoundException e)
                {
                    return m_log.LogError(new CyErr(2, e));
                }
                catch (System.Security.SecurityException e)
                {
                    return m_log.LogError(new CyErr(4, e));
                }
                catch (System.IO.IOException e)
                {
                    return m_log.LogError(new CyErr(5, e));
                }
                catch (Exception e)
                {
                    return m_log.LogError(new CyErr(-1, e));
                }

                // Set only after the open succeeds; the syntax error messages use it.
                m_filename = filename;
                m_nLineNumber = 0;

                return ReadDataFile(inp);
            }

            /// <summary>
            /// Disposing the StreamReader also closes the stream that Read opened. Each line goes
            /// to ProcessLine with its leading whitespace removed, and the first failing line ends
            /// the read with its error. An exception while reading becomes error -1, which is
            /// returned without being logged.
            /// </summary>
            protected CyErr ReadDataFile(FileStream inp)
            {
                using (StreamReader rdr = new StreamReader(inp))
                {
                    StringBuilder sb = new StringBuilder();

                    try
                    {
                        CyErr err;
                        string line;
                        while ((line = rdr.ReadLine()) != null)
                        {
                            ++m_nLineNumber;

                            if (line.Length == 0)
                            {
                                continue;   // love those blank lines...
                            }

                            sb.Length = 0;  // reset the stringbuilder...
                            sb.Append(line);

                            int i;

                            // skip leading whitespace...
                            for (i = 0; (i < sb.Length) && (char.IsWhiteSpace(sb[i])); ++i)
                            {
                            }

                            // A line of only whitespace, or whose first non-blank character is
                            // '#', is skipped, though it was still counted above.
                            if (i >= sb.Length || sb[i] == '#')
                            {
                                continue;   // skip blank lines and comments...
                            }

                            sb.Remove(0, i);    // remove whitespace...

                            if ((err = ProcessLine(sb)).IsNotOK)
                            {
                                return err;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        return new CyErr(-1, e);
                    }
                }

                return CyErr.OK;
            }

            /// <summary>
            /// Skips whitespace from p, copies the run of non-whitespace that follows into word,
            /// and returns the index just past it. If nothing is left, the word is empty and the
            /// return value is the line length. Example: on "Mode enum Fast" from 0 it yields
            /// "Mode" and returns 4.
            /// </summary>
            protected int ExtractWord(StringBuilder sb, int p, out string word)
            {
                StringBuilder tb = new StringBuilder();

                for (; p < sb.Length && Char.IsWhiteSpace(sb[p]); ++p) ;
                for (; p < sb.Length && !Char.IsWhiteSpace(sb[p]); tb.Append(sb[p++])) ;

                word = tb.ToString();
                return p;
            }

            /// <summary>
            /// Expects "name type[/suffix] rest". A missing name or type is logged as error 11,
            /// which stops the read.
            /// </summary>
            protected CyErr ProcessLine(StringBuilder line)
            {
                string name;
                string type;
                int p;

                p = ExtractWord(line, 0, out name);
                p = ExtractWord(line, p, out type);

                if (name.Length == 0 || type.Length == 0)
                {
                    return m_log.LogError(new CyErr(11,
                        "{0}: {1}: syntax error reading attribute file", m_filename, m_nLineNumber));
                }

                // parse the right off the type...
                string typenm;
                string right = "";
                // Splits at the first '/': "enum/x" gives typenm "enum" and right "x". With no
                // slash, right stays empty.
                int sep = type.IndexOf('/');
                if (sep == -1)
                {
                    typenm = type;
                }
                else
                {
                    typenm = type.Substring(0, sep);
                    right = type.Substring(sep + 1, type.Length - (sep + 1));
                }

                CyErr err;

                // Type words match ignoring case, and "natural" is read as integer. Any other word
                // is a syntax error.
                typenm = typenm.ToLowerInvariant();
                if (0 == typenm.CompareTo("enum"))
                {
                    err = ProcessEnum(name, right, line, p);
                }
                else if (0 == typenm.CompareTo("boolean"))
                {
                    err = ProcessBoolean(name, right, line, p);
                }
                else if (0 == typenm.CompareTo("string"))
                {
                    err = ProcessString(name, right, line, p);
                }
                else if (0 == typenm.CompareTo("integer") || typenm.CompareTo("natural") == 0)
                {
                    err = ProcessInteger(name, right, line, p);
                }
                else
                {
                    return m_log.LogError(new CyErr(11,
                        "{0}: {1}: syntax error reading attribute file", m_filename, m_nLineNumber));
                }

                return err;
            }

            protected CyErr ProcessInteger(string name, string typenm, StringBuilder line, int p)
            {
                m_checker.AddAttrType(name, "integer");

                return CyErr.OK;
            }

            /// <summary>
            /// Registers the name as a string, then looks for optional double-quoted text after the
            /// type. That text goes to AddAttrType only when its closing quote is on the same line.
            /// </summary>
            protected CyErr ProcessString(string name, string typenm, StringBuilder line, int p)
            {
                m_checker.AddAttrType(name, "string");

                // look for a string value...
                while (p < line.Length && Char.IsWhiteSpace(line[p]))    // skip leading whitespace...
                {
                    ++p;
                }
                if (p < line.Length && line[p] == '"')
                {
                    StringBuilder sb = new StringBuilder();
                    ++p;
                    while (p < line.Length && line[p] != '"')
                    {
                        sb.Append(line[p++]);
                    }
                    if (p < line.Length && line[p] == '"')
                    {
                        m_checker.AddAttrType(name, sb.ToString());
                    }
                }

                return CyErr.OK;
            }

            /// <summary>
            /// This handler returns the AddAttrType result, so an invalid or mismatched boolean
            /// entry stops the table read.
            /// </summary>
            protected CyErr ProcessBoolean(string name, string typenm, StringBuilder line, int p)
            {
                CyErr err = m_checker.AddAttrType(name, "boolean");

                return err;
            }

            /// <summary>
            /// Each enum line registers or rechecks the name and adds one legal value: the first
            /// word after the type. A list of N values therefore takes N lines. For example, "Mode
            /// enum Fast" then "Mode enum Slow" gives Fast at 0 and Slow at 1. A line with no value
            /// word is error 11.
            /// </summary>
            protected CyErr ProcessEnum(string name, string typenm, StringBuilder line, int p)
            {
                m_checker.AddAttrType(name, "enum");
                // extract the enum keyword...

                while (p < line.Length && Char.IsWhiteSpace(line[p]))    // skip leading whitespace...
                {
                    ++p;
                }

                StringBuilder sb = new StringBuilder();
                while (p < line.Length && !Char.IsWhiteSpace(line[p]))
                {
                    sb.Append(line[p++]);
                }

                if (sb.Length == 0)
                {
                    return m_log.LogError(new CyErr(11,
                        "{0}: {1}: syntax error reading attribute file", m_filename, m_nLineNumber));
                }

                m_checker.AddAttrValue(name, sb.ToString());

                return CyErr.OK;
            }
        }

        /// <summary>
        /// Holds one attribute's expected type and, for enums, its ordered legal values.
        /// </summary>
        protected class CyControlFileChkEntry
        {
            public enum CETypes
            {
                Error,
                Integer,
                String,
                Enum,
                Boolean
            }

            string m_name;
            CETypes m_type;
            CyVector<String> m_values = new CyVector<string>();

            public CyControlFileChkEntry(string name, string type)
            {
                m_name = name;
                m_type = StrToType(type);
            }

            public CyErr AddLegalValue(string value)
            {
                m_values.Add(value);
                return CyErr.OK;
            }

            /// <summary>
            /// Fails when the type word is unknown or differs from the type fixed when the entry
            /// was created. The error is returned, not logged.
            /// </summary>
            public CyErr VerifyType(string type)
            {
                CETypes t = StrToType(type);

                if ((t == CETypes.Error) || (t != m_type))
                {
                    return new CyErr(11, "Type mismatch");
                }

                return CyErr.OK;
            }

            public bool CheckValue(string value)
            {
                return (CheckValueOffset(value) != -1);
            }

            /// <summary>
            /// A boolean entry with no values gets false and then true added on its first lookup,
            /// so false is 0 and true is 1 from then on. Matching ignores case, and -1 means no
            /// match, which CheckValue turns into false.
            /// </summary>
            public int CheckValueOffset(string value)
            {
                if (m_type == CETypes.Boolean && m_values.Count == 0)
                {
                    m_values.Add("false");
                    m_values.Add("true");
                }

                return m_values.FindIndex(
                    delegate(String v)
                    {
                        return (0 == (v.ToLowerInvariant().CompareTo(value.ToLowerInvariant())));
                    }
                );
            }

            public string Name
            {
                get { return m_name; }
            }

            public CETypes Type
            {
                get { return m_type; }
            }

            /// <summary>
            /// Comparisons are exact and case-sensitive. ProcessLine passes lowercase type words,
            /// but ProcessString's quoted text arrives unchanged and maps to Error unless it is one
            /// of these four words.
            /// </summary>
            protected static CETypes StrToType(string s)
            {
                if (s.CompareTo("integer") == 0)
                {
                    return CETypes.Integer;
                }

                if (s.CompareTo("string") == 0)
                {
                    return CETypes.String;
                }

                if (s.CompareTo("enum") == 0)
                {
                    return CETypes.Enum;
                }

                if (s.CompareTo("boolean") == 0)
                {
                    return CETypes.Boolean;
                }

                return CETypes.Error;
            }
        }
    }
}
