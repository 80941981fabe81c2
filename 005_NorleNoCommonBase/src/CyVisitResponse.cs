using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public enum CyVisitResponse
    {
        /// <summary>
        /// Returned by a visitor to say whether traversal goes on (Continue) or stops at once
        /// (Halt).
        /// </summary>
        Continue,               // Go on with traversal
        Halt                    // Stop traversal
    };
} // namespace
