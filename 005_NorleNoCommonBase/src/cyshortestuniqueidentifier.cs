/*
 * Maps each full name to the shortest leading run of its delimited parts that no other name
 * shares. Names are trimmed of the remove characters and deduplicated, and every leading run of
 * parts is counted across them. Each original name is then resolved to its first run with a count
 * of one. Results are keyed by the untrimmed name and read back through LookupShortName.
 */
using System;
using System.Collections.Generic;


namespace NorleNo.Common.Base
{
    public class CyShortestUniqueIdentifier
    {
        private Dictionary<string, string> m_prettyNames;
        public CyShortestUniqueIdentifier()
        {
            m_prettyNames = new Dictionary<string,string>();
        }

        public CyErr Initialize(IEnumerable<string> fullNames, char[] delimitors, char[] remove)
        {
            // The map is cleared first, so an empty name aborts with the map already empty.
            m_prettyNames.Clear();

            // Remove duplicates.
            List<string> trimmed = new List<string>();
            foreach (string name in fullNames)
            {
                // Cannot have empty delimited strings
                if (name.Length == 0)
                {
                    return new CyErr("Passed a zero-length string");
                }

                string trim = name.Trim(remove);
                // Names that are equal after trimming count once, so duplicates do not make each
                // other ambiguous.
                if (false == trimmed.Contains(trim))
                {
                    trimmed.Add(trim);
                }
            }

            // Count the number of matches for each delimited string
            Dictionary<string, int> matchCount = new Dictionary<string, int>();
            foreach (string name in trimmed)
            {
                string con = string.Empty;

                // Split the string into the delimited portions
                string[] delimitedNames = name.Split(delimitors);

                // Check all the possible combinations of that string, incrementing each time
                foreach (string delimited in delimitedNames)
                {
                    // Parts are rejoined with the first delimiter only.
                    con = (con == string.Empty) ? delimited : con + delimitors[0] + delimited;
                    if (matchCount.ContainsKey(con))
                    {
                        matchCount[con] += 1;
                    }
                    else
                    {
                        matchCount.Add(con, 1);
                    }
                }
            }

            foreach (string name in fullNames)
            {
                // Split the string into the delimited portions
                string[] delimitedNames = name.Trim(remove).Split(delimitors);

                // Resolve by checking the most specific path first
                string specific = string.Empty;

                bool found = false;
                foreach (string delimited in delimitedNames)
                {
                    specific = (specific == string.Empty) ? delimited : specific + delimitors[0] + delimited;
                    // For "a.b.c" and "a.d" with '.', the counts are a=2, a.b=1, a.b.c=1 and
                    // a.d=1, which gives "a.b" and "a.d".
                    if (matchCount[specific] == 1)
                    {
                        m_prettyNames[name] = specific;
                        found = true;
                        break;
                    }
                }

                // If the name isn't found, use the whole name.
                if (false == found)
                {
                    // Reached when every run is shared, as for "a" beside "a.b": "a" has count 2,
                    // so it keeps its whole trimmed name.
                    m_prettyNames[name] = name.Trim(remove);
                }
            }

            return CyErr.OK;
        }

        public string LookupShortName(string fullName)
        {
            // Names not seen by Initialize give an empty string rather than an exception.
            if(false == m_prettyNames.ContainsKey(fullName))
            {
                return string.Empty;
            }
            else
            {
                return m_prettyNames[fullName];
            }
        }
    }
}
