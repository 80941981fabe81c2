using System;
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.Parse
{
    /// <summary>
    /// What the netlist reader builds into while it reads: names from the design database, the
    /// reading position and the parse errors.
    /// </summary>
    public class CyBuildDB
    {
        private readonly CyDB m_db;
        private readonly List<string> m_errors = new List<string>();

        public CyBuildDB(CyDB db)
        {
            m_db = db;
        }

        public int LineCount { get; private set; }

        public int Offset { get; private set; }

        public IList<string> Errors
        {
            get { return m_errors; }
        }

        public CyName FindName(string text)
        {
            return m_db.NameMgr.FindName(text);
        }

        public CyDirName ToDirection(string text, CyDirection direction)
        {
            return new CyDirName(FindName(text), direction);
        }

        /// <summary>
        /// The value of a bit literal without its quotes, e.g. "0101" is 5; a character other
        /// than 0 or 1 is a parse error and gives 0.
        /// </summary>
        public int BitLitToInt(string text)
        {
            int value = 0;
            foreach (char c in text)
            {
                if (c != '0' && c != '1')
                {
                    ErrorParsing("Bad bit literal", text);
                    return 0;
                }
                value = (value << 1) | (c - '0');
            }
            return value;
        }

        public void ErrorParsing(string message, string text)
        {
            m_errors.Add(string.Format("line {0}: {1}: {2}", LineCount + 1, message, text));
        }

        /// <summary>
        /// Counts a line break inside a token and moves the offset past the token's characters.
        /// </summary>
        public void BumpLineCountAndIncrOffset(int length)
        {
            LineCount++;
            Offset += length;
        }
    }
}
