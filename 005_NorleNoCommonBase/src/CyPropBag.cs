using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A set of property values exported from an editor (ICyPropEdit), by property name.
    /// </summary>
    public class CyPropBag : Dictionary<string, object>
    {
    }
}
