using System.Collections.Generic;

namespace NorleNo.Framework
{
    /// <summary>
    /// The loaded plug-ins, in load order.
    /// </summary>
    public class CyPluginDirectory : List<CyPlugin>
    {
    }
}
