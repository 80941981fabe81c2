/*
 * Expands macro references in strings by replacing every occurrence of ${name} or $(name) with the
 * macro's value. The CyMacro overloads copy the macros into a dictionary and then call the
 * key/value overload, which does the text replacement. The sequence overloads apply that
 * single-string replacement to each input lazily.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public class CyMacro 
    {
        private const string ParenStartMarker = "$(";
        private const string ParenEndMarker = ")";
        private const string BracketStartMarker = "${";
        private const string BracketEndMarker = "}";

        public readonly string Name;
        public readonly string Value;

        public CyMacro(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Equality and hashing look only at Name and ignore its case, so macros named "Dir" and
        /// "DIR" are equal even when their values differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CyMacro))
            {
                return false;
            }
            CyMacro o = (CyMacro) obj;
            return this.Name.Equals(o.Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }

        public static string ReplaceMacros(IEnumerable<CyMacro> macros, string input)
        {
            // Add throws on an exact duplicate name. Unlike Equals, this dictionary compares names
            // case-sensitively, so "Dir" and "DIR" can both be present.
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (CyMacro macro in macros)
            {
                pairs.Add(macro.Name, macro.Value);
            }
            return ReplaceMacros(pairs, input);
        }

        public static IEnumerable<string> ReplaceMacros(IEnumerable<CyMacro> macros, IEnumerable<string> input)
        {
            // Because this method is an iterator, the dictionary is built, and any duplicate-name
            // exception thrown, only when the result is first enumerated.
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (CyMacro macro in macros)
            {
                pairs.Add(macro.Name, macro.Value);
            }
            foreach (string s in input)
            {
                yield return ReplaceMacros(pairs, s);     
            }
        }

        public static string ReplaceMacros(IEnumerable<KeyValuePair<string, string>> macros, string input)
        {
            string output = input;
            // Replacement is ordinal and case-sensitive and runs pair by pair, so text inserted by
            // an earlier value can still be expanded by a later pair. For example, with DIR=c:\x,
            // both "${DIR}\a" and "$(DIR)\a" become "c:\x\a".
            foreach (KeyValuePair<string, string> pair in macros)
            {
                output = output.Replace(GetMacroName(pair.Key), pair.Value);
                output = output.Replace(GetMacroNameAlt(pair.Key), pair.Value);
            }
            return output;
        }

        public static IEnumerable<string> ReplaceMacros(IEnumerable<KeyValuePair<string,string>> macros, IEnumerable<string> input)
        {
            foreach (string str in input)
            {
                yield return ReplaceMacros(macros, str);
            }
        }

        public static string GetMacroName(string name)
        {
            return string.Format("{0}{1}{2}", BracketStartMarker, name, BracketEndMarker);
        }

        private static string GetMacroNameAlt(string name)
        {
            return string.Format("{0}{1}{2}", ParenStartMarker, name, ParenEndMarker);
        }


    }
}
