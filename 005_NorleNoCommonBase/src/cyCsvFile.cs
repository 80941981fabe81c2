using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The class CyCsvFile represents a CSV file wrapper
    /// Define couple of static method to reach CSV record\field relation data more easy
    /// </summary>
    public static class CyCsvFile
    {
        private const char SEPARATOR = ',';
        private const char QUOTE = '"';
        private const string QUOTE_STR = "\"";
        private const string DOUBLE_QUOTE= "\"\"";
       

        /// <summary>
        /// Read next record as an array of fields
        /// </summary>
        /// <param name="stream">stream to read from</param>
        /// <returns>returns array of fields</returns>
        public static IList<string> GetNextRecord(TextReader stream)
        {
            // A record is one line split on commas. A quoted field that has line breaks spans
            // lines, which are joined with Environment.NewLine.
            List<String> fields = new List<String>();
            String field = String.Empty;
            bool escaping = false;

            while (true)
            {
                String line = stream.ReadLine();
                if (line == null)
                {
                    //sorry reader is hit the de end
                    //finish loop
                    break;
                }

                String[] splittedLine = line.Split(SEPARATOR);
                for (int i = 0; i < splittedLine.Length; i++)
                {
                    string str = splittedLine[i];
                    
                    //if previous field was dublicatinf quotes
                    //and we are in the middle of story do not trim
                    if (escaping)
                    {
                        // While inside quotes, a comma from the split belongs to the text, so it
                        // is put back. No comma is added after a line break.
                        field = field.EndsWith(Environment.NewLine) ? (field + str) : (field + SEPARATOR + str);
                    }
                    else
                    {
                        //here str.Length > 0 is very important. 
                        if (str.Length > 0 && str[0] == QUOTE)
                        {
                            escaping = true;
                            field = str.Substring(1);
                        }
                    }

                    if (escaping)
                    {
                        // The quotes are closed only by an odd run of trailing quotes. Doubled
                        // quotes then collapse to one.
                        if (EndsWithNonEscapedQuote(field))
                        {
                            field = field.Substring(0, field.Length - 1);
                            field = field.Replace(DOUBLE_QUOTE, QUOTE_STR);
                            fields.Add(field);
                            field = String.Empty;
                            escaping = false;
                        }
                    }
                    else
                    {
                        // Unquoted fields are trimmed. Quoted fields keep their spaces.
                        fields.Add(str.Trim());
                    }
                }
                
                if (escaping)
                {
                    field += Environment.NewLine;
                }

                //check for story ends
                if (!escaping)
                {
                    return fields;
                }
            }

            if (escaping)
            {
                throw new FormatException("Expected '\"' before end of file");
            }

            // Returns null when the input ends with no record.
            return null;
        }

        /// <summary>
        /// Support function to determinte that string ends with qoute but it is not quoute espaced means !isEspacedQuote();
        /// </summary>
        /// <param name="str">string value to check</param>
        /// <returns>true if string end with non espaced quote</returns>
        private static bool EndsWithNonEscapedQuote(String str)
        {
            // Counts the trailing quotes. Two quotes at the end are an escaped quote, and three
            // close the field.
            int numberOfQuotesAtTheEnd = 0;
            for (int i = str.Length - 1; i >= 0 && str[i] == QUOTE; i--)
            {
                numberOfQuotesAtTheEnd++;
            }

            return IsOdd(numberOfQuotesAtTheEnd);
        }

        /// <summary>
        /// Suppot Method to determine that string has at list one not espaced quote
        /// </summary>
        /// <param name="str">string to check</param>
        /// <returns>return true if string contains at list one quote to check</returns>
        private static bool ContainsNonEscapedQuote(String str)
        {
            int numberOfQuotesAtTheLast = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == QUOTE)
                {
                    numberOfQuotesAtTheLast++;
                }
                else
                {
                    if (IsOdd(numberOfQuotesAtTheLast))
                    {
                        return true;
                    }
                    //reset count if string contains qoute after nonquote char
                    numberOfQuotesAtTheLast = 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Support Function to determinte that argument is odd integer value
        /// </summary>
        /// <param name="num">Integeter value to check</param>
        /// <returns>return true in the case of odd value</returns>
        private static bool IsOdd(int num)
        {
            return ((num % 2) != 0);
        }
    }
}
