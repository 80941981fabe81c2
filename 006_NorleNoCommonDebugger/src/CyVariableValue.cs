using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// A named value of the halted target: a local variable or a core register. Type is empty
    /// where the back end gives none (registers).
    /// </summary>
    public class CyVariableValue
    {
        public CyVariableValue(String name, String value, String type)
        {
            Name = name;
            Value = value ?? String.Empty;
            Type = type ?? String.Empty;
        }

        public String Name { get; private set; }

        public String Value { get; private set; }

        public String Type { get; private set; }

        /// <summary>
        /// The members of a struct, union or array, each with its own; empty for other values.
        /// </summary>
        public IList<CyVariableValue> Children { get; internal set; } = new List<CyVariableValue>();
    }
}
