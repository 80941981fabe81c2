using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Extensions.Components
{
    /// <summary>
    /// The debug windows of the design's components.
    /// </summary>
    public interface ICyComponentDebugAPI
    {
        /// <summary>
        /// Lets the user pick the component windows to show; null offers all of them.
        /// </summary>
        void SelectComponentWindows(IEnumerable<string> windows);
    }
}
