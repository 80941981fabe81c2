using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Reads a control file of attribute lines, matches the attributes to design objects, and
    /// writes the lines back out.
    /// </summary>
    public class CyControlFile
    {
        #region Types

        public const int CYCF_ALREADY_OPEN = 1;
        public const int CYCF_NO_SUCH_FILE = 2;
        public const int CYCF_PERM_DENIED = 4;
        public const int CYCF_IO_ERROR = 5;
        public const int CYCF_NOT_OPEN = 6;
        public const int CYCF_FILE_EXISTS = 7;
        public const int CYCF_DUPLICATE = 8;			// duplicate special function name
        public const int CYCF_BAD_STATEMENT = 10;		// unrecognized statement type
        public const int CYCF_SYNTAX_ERROR = 11;		// syntax error in the file
        public const int CYCF_REWIND_FAILED = 12;		// attempt to rewind file failed
        public const int CYCF_BAD_INDEX = 13;		// bad index in config file
        public const int CYCF_NO_SUCH_ATTRIBUTE = 14;		// no such attribute index
        public const int CYCF_BAD_ATTR_REGEX = 15;		// bad attribute regular expression
        public const int CYCF_NO_CYPRESS_DIR = 16;		// install dir not found
        public const int CYCF_INVALID_ATTRIBUTE_NAME = 17;	// attr name not well formed
        public const int CYCF_INVALID_ATTRIBUTE_TYPE = 18;	// attr type not recognized
        public const int CYCF_INVALID_ATTRIBUTE_VALUE = 19;	// attr value not viable

        /// <summary>
        /// The current state of the control file.
        /// </summary>
        private enum CFState
        {
            Closed,
            Opened,
        }

        /// <summary>
        /// A collection of attribute lines.
        /// </summary>
        public class SearchRslt
        {
            #region Fields

            /// <summary>
            /// Only clones are stored, so later changes to the file's lines do not reach the search
            /// results.
            /// </summary>
            private CyVector<CyControlFileAttributeLine> m_attrs = new CyVector<CyControlFileAttributeLine>();
            #endregion

            #region Construction

            /// <summary>
            /// Constructor
            /// </summary>
            public SearchRslt()
            {
            }
            #endregion

            #region Methods

            public void Add(CyControlFileAttributeLine attr)
            {
                m_attrs.Add((CyControlFileAttributeLine)attr.Clone());
            }

            public void RemoveByName(string name)
            {
                // Walks backwards so that RemoveAt does not skip entries.
                for (int i = m_attrs.Count - 1; i >= 0; i--)
                {
                    if (m_attrs[i].Name == name)
                    {
                        m_attrs.RemoveAt(i);
                    }
                }
            }

            public void Clear()
            {
                m_attrs.Clear();
            }

            #endregion

            #region Properties

            public CyControlFileAttributeLine this[int index]
            {
                get { return m_attrs[index]; }
            }

            public int Count 
            { 
                get { return m_attrs.Count; } 
            }

            #endregion
        }

        #endregion

        #region Fields

        /// <summary>
        /// The filename of the file.
        /// </summary>
        private string m_filename;

        private string m_attrTableFilename;

        private bool m_bModified = false;

        private ICyControlFileLog m_log;

        private CyControlFileChecker m_checker;

        private FileStream m_file;

        // A vector of parsed lines in the file order
        private CyVector<CyControlFileLine> m_lines = new CyVector<CyControlFileLine>();

        // A vector of parsed attributes in file order
        private CyVector<CyControlFileAttributeLine> m_attrs = new CyVector<CyControlFileAttributeLine>();

        // A dictionary keyed by attribute pattern that indicates if the attribute has been
        // matched with an actual object.
        private CyDictionary<string, bool> m_attrsApplied = new CyDictionary<string, bool>();
        /// <summary>
        /// The checker is run after parsing unless this is turned off.
        /// </summary>
        private bool m_bRunAttributeChecker = true;

        // How the errors are handled.
        private bool m_bAttributeErrorsFatal = false;
        private bool m_bParseErrorsFatal = false;
        private bool m_replaceDuplicates = false;

        #endregion

        #region Construction

        public CyControlFile(ICyControlFileLog log, string attrTableFilename, bool replaceDuplicates)
		{
			m_log = log;
            m_attrTableFilename = attrTableFilename;
            m_replaceDuplicates = replaceDuplicates;
		}
        #endregion

        #region Properties

        public bool RunAttributeChecker
        {
            get { return m_bRunAttributeChecker; }
            set { m_bRunAttributeChecker = value; }
        }

        public bool ParseErrorsFatal
        {
            get { return m_bParseErrorsFatal; }
            set { m_bParseErrorsFatal = value; }
        }

        public bool NameValueErrorsFatal
        {
            get { return m_bAttributeErrorsFatal; }
            set { m_bAttributeErrorsFatal = value; }
        }

        public bool Modified
        {
            get { return m_bModified; }
            set { m_bModified = value; }
        }

        public int AttributeCount
        {
            get { return m_attrs.Count; }
        }

        /// <summary>
        /// Return a set of attribute names that have not been bound.
        /// </summary>
        public IEnumerable<string> AttributeNotApplied
        {
            get
            {
                foreach (var attr in m_attrsApplied)
                    if (!attr.Value)
                        yield return attr.Key;
            }
        }

        public string Filename
        {
            get { return m_filename; }
        }
       
        public ICyControlFileLog Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        public int LineCount
        {
            get { return m_lines.Count; }
        }

        public CyControlFileAttributeLine this[int index]
        {
            get { return m_attrs[index]; }
        }
        #endregion

        #region Methods

		/// <summary>
		/// Reads the specified file.
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
        public CyErr Read(string filename)
		{
            if (!File.Exists(filename))
                return new CyErr(CyControlFile.CYCF_NO_SUCH_FILE, string.Format("{0} does not exist", filename));
			m_filename = filename;
			try
			{
                // m_file is open only while ParseContents runs, and the parser reads from it.
                using (m_file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                    return ParseContents();
			}
			catch(FileNotFoundException exp)
			{
				// A missing file is returned without logging, while the other failures are logged.
				return new CyErr(CYCF_NO_SUCH_FILE, exp);
			}
			catch(System.Security.SecurityException exp)
			{
                return m_log.LogError(new CyErr(CyControlFile.CYCF_PERM_DENIED, exp));
			}
            catch (IOException exp)
            {
                return m_log.LogError(new CyErr(CyControlFile.CYCF_IO_ERROR, exp));
            }
            catch (Exception exp)
            {
                return m_log.LogError(new CyErr(-1, exp));
            }
		}

        public int FindAttributes(SearchRslt rslt, string attrName, string attrClass, string pattern)
        {
            int nfound = 0;
            for (int ix = 0; ix < AttributeCount; ix++)
            {
                CyControlFileAttributeLine attr = m_attrs[ix];
                if (attr.IsEqual(attrName, pattern, attrClass))
                {
                    rslt.Add(attr);
                    nfound++;
                }
            }
            return nfound;
        }


        /// <summary>
        /// Without duplicates, a later matching line replaces an earlier result with the same name,
        /// so the last match in the file wins.
        /// </summary>
        public int Match(SearchRslt rslt, string objName, string objClass)
        {
            return Match(rslt, objName, objClass, false);
        }

        public int Match(SearchRslt rslt, string objName, string objClass, bool allowDups)
        {
            int nfound = 0;
            for (int ix = 0; ix < AttributeCount; ix++)
            {
                CyControlFileAttributeLine attr = m_attrs[ix];
                if (attr.Matches(objClass, objName))
                {
                    if (!allowDups)
                    {
                        rslt.RemoveByName(attr.Name);
                    }
                    rslt.Add(attr);
                    nfound++;
                }
            }
            return nfound;
        }

		public CyErr AppendComment(string comment)
		{
			// make a fake comment to hold it, using the exact same form as in the CmdFile.CmdParser.ParseComment method.
			m_lines.Add(new CyControlFileComment(string.Format("-- {0}{1}", comment, Environment.NewLine)));
			return CyErr.OK;
		}

        public CyErr AppendAttribute(CyControlFileAttributeLine attr)
        {
            // Ony replace the value of an attribute if the user specified TAP and only replicates into memory
            CyControlFileAttributeLine el = null;
            // Only with m_replaceDuplicates does an equal attribute take the new value in place,
            // and then no new line is added.
            if (m_replaceDuplicates)
                el = FindFirst(attr.Name, attr.Pattern, attr.Class);
            if (el != null)
            {
                el.SetValue(attr);
            }
            else
            {
                // to be written at next save or write
                m_lines.Add(attr);

                // to be checked now
                m_attrs.Add(attr);
                // New patterns start as not applied until FlagAppliedAttribute marks them.
                m_attrsApplied[attr.Pattern] = false;
            }
            return CyErr.OK;
        }

        /// <summary>
        /// For internal use by the control file package only, adds a block of lines or an
        /// attribute without any special processing.
        /// </summary>
        /// <param name="line"> the source line to add to the line block in this object </param>
        /// <returns> the result of adding the line </returns>
        internal CyErr AddLine(CyControlFileLine line)
        {
            // Used by the parser; unlike AppendAttribute it does not add the pattern to
            // m_attrsApplied.
            if (line is CyControlFileAttributeLine)
            {
                CyControlFileAttributeLine attr = (CyControlFileAttributeLine)line;
                // Only replace the value of an attribute if the user specified TAP and only replicates into memory
                CyControlFileAttributeLine el = null;
                if (m_replaceDuplicates)
                    el = FindFirst(attr.Name, attr.Pattern, attr.Class);
                if (el != null)
                {
                    el.SetValue(attr);
                }
                else
                {
                    m_lines.Add(attr);
                    m_attrs.Add(attr);
                }
            }
            else
            {
                m_lines.Add(line);
            }
            return CyErr.OK;
        }

        /// <summary>
        /// Internal helper method.  Finds the 1st control file attribute line with the matching name, pattern, and mclass.  Returns Null on not found.
        /// </summary>
        /// <returns></returns>
        protected CyControlFileAttributeLine FindFirst(string name, string pattern, string mclass)
        {
            foreach (var attr in m_attrs)
            {
                if (attr.IsEqual(name, pattern, mclass))
                    return attr;
            }
            return null;
        }

		/// <summary>
		/// Parsed the contents of the file given m_file.
		/// </summary>
		/// <returns></returns>
        protected CyErr ParseContents()
		{
			CyControlFileParser parser = new CyControlFileParser(m_filename, m_file, this);

			CyErr err = parser.Parse();
			// Parse errors stop the read only when they are marked fatal; otherwise the checker
			// still runs and the read reports OK.
			if (m_bParseErrorsFatal && err.IsNotOK)
				return err;

			// now check how things will go
			if (m_bRunAttributeChecker)
			{
				m_checker = new CyControlFileChecker(this, m_attrTableFilename);
				err = m_checker.Check();
				if (m_bAttributeErrorsFatal && err.IsNotOK)
					return err;
			}
			return CyErr.OK;
		}

		internal CyControlFileChecker Checker
		{
			get { return m_checker; }
		}

		/// <summary>
		/// Patterns that were never added through AppendAttribute are ignored.
		/// </summary>
		internal void FlagAppliedAttribute(string pattern)
		{
		    if (m_attrsApplied.ContainsKey(pattern))
		        m_attrsApplied[pattern] = true;
		}

        public void Write()
        {
            Write(0, false);
        }

        /// <summary>
        /// With append set and startLine at the count of lines already parsed, only the newly added
        /// lines are written. Writing from line 0 without append rewrites the whole file.
        /// </summary>
        public void Write(int startLine, bool append)
        {
            // Open up the file for writting or appending
            using (var strm = new StreamWriter(m_filename, append))
            {
                // Flush all lines that may have been appended after the
                // initial parse of the file.
                for (int ix = startLine; ix < m_lines.Count; ix++)
                    strm.Write(m_lines[ix].ToString());
            }
        }

        public bool ContainsAttribute(CyControlFileAttributeLine attribute)
        {
            return (FindFirst(attribute.Name, attribute.Pattern, attribute.Class) != null);
        }


        #endregion
    }
}
