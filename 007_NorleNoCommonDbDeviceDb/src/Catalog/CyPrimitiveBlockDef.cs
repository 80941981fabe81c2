using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Read-only information about a primitive component as described in *.cydata files.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Name}")]
    public class CyPrimitiveBlockDef
    {
        /// <summary>
        /// Fields are readonly, but the collections are kept by reference, so a caller that still
        /// holds the source collection can change them.
        /// </summary>
        public readonly CyCompName Name;
        public readonly string Category;
        public readonly string PdscGroup;
        public readonly string DisplayName;
        /// <summary>
        /// Collection of (Name, Address) tuples in the order which should be displayed to customer.
        /// </summary>
        public readonly IEnumerable<System.Tuple<string, string>> PdlAddressNames;
        public readonly string PdlEnable;
        public readonly string ApiPrefix;
        public readonly IEnumerable<CyPrimitiveTerminalDef> Terminals;
        public readonly bool HasRequiredTerminal;

        /// <summary>
        /// Initializes an immutable instance of this object.
        /// </summary>
        /// <param name="name">Name of component.</param>
        /// <param name="category">Category.</param>
        /// <param name="displayName">Name to be displayed to a customer.</param>
        /// <param name="pdlAddressNames">A collection of [name, address] pairs.</param>
        /// <param name="pdlEnable">A product specific enable define signifiying that the component is enabled.</param>
        /// <param name="terminals">Terminals of the component.</param>
        public CyPrimitiveBlockDef(CyCompName name, string category, string pdscGroup, string displayName,
            IEnumerable<Tuple<string, string>> pdlAddressNames, string pdlEnable, string apiPrefix,
            IEnumerable<CyPrimitiveTerminalDef> terminals, bool hasRequiredTerminal)
        {
            Name = name;
            Category = category;
            PdscGroup = pdscGroup;
            DisplayName = displayName;
            PdlAddressNames = pdlAddressNames;
            PdlEnable = pdlEnable;
            ApiPrefix = apiPrefix;
            Terminals = terminals;
            HasRequiredTerminal = hasRequiredTerminal;
        }
    }
}
