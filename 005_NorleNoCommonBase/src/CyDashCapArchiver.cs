using System.Drawing.Drawing2D;
using CyCompLibrary;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Default archiver for DashCap (based on CyEnumArchiver)
    /// </summary>
    [CY.CyEnumTypeArchiver]
    [CY.CyTypeMapper]
    public class CyDashCapArchiver : CyEnumArchiver<DashCap>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CyDashCapArchiver()
        {
        }
    }
}
