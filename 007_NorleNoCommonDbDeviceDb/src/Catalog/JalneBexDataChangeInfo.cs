/*
 * Immutable bundle describing one change to resource data. It carries the resource type and key,
 * the new entry dictionary, a map from instance GUIDs to hierarchical names, and a parameterless
 * callback to run once the data has changed. The fields cannot be reassigned, but the dictionaries
 * they reference can still be modified.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class JalneBexDataChangeInfo
    {
        public readonly CyResourceType ResourceType;
        public readonly CyResourceDWRKey ResourceKey;
        public readonly CyDictionary<string, CyResourceEntry> Data;
        public readonly Dictionary<string, string> InstGuidToHierName;
        public readonly MethodInvoker DataChangedCallback;
        public JalneBexDataChangeInfo(CyResourceType resourceType, CyResourceDWRKey resourceKey, CyDictionary<string, CyResourceEntry> data, Dictionary<string, string> instGuidToHierName, MethodInvoker dataChangedCallback)
        {
            ResourceType = resourceType;
            ResourceKey = resourceKey;
            Data = data;
            InstGuidToHierName = instGuidToHierName;
            DataChangedCallback = dataChangedCallback;
        }
    }
}
