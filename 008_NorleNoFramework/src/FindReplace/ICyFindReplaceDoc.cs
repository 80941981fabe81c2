/*
 * Contract a document meets to take part in find and replace. It yields the text blocks to search,
 * maps a match's offset and length within a block to document locations, displays those locations,
 * applies replacements, and says through IsReplaceSupported whether replacing is offered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace {
    public interface ICyFindReplaceDoc {
        string Name { get; }
        bool IsFile { get; }
        bool IsReplaceSupported { get; }
        bool HasAreaSelected { get; }

        IEnumerable<CyFindReplaceBlock> GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection);
        CyErr Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement);
        CyRsltOrErr<IList<CyDocLoc>> GetDocLoc(CyFindReplaceBlock block, int startOffset, int len);
        Rectangle DisplayResults(IList<CyDocLoc> docLocs);

        event EventHandler SelectionInfoChanged;
    }
}
