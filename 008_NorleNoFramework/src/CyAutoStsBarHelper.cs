namespace NorleNo.Framework
{
    /// <summary>
    /// Status bar access for automation.
    /// </summary>
    internal class CyAutoStsBarHelper
    {
    }
}
