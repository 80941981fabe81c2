using System.Drawing.Drawing2D;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Default archiver for DashCap (based on CyEnumArchiver)
    /// </summary>
    [CyEnumTypeArchiver]
    [CyTypeMapper]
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
