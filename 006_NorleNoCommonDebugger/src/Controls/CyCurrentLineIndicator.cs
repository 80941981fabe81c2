using NorleNo.Framework;

namespace NorleNo.Common.Debugger.Controls
{
    /// <summary>
    /// Marks the line where the target stopped.
    /// </summary>
    public class CyCurrentLineIndicator
    {
        /// <summary>
        /// Opens the source file at the stopped line.
        /// </summary>
        public static void GoToIndicator(CyDocumentManager docMgr)
        {
        }
    }
}
