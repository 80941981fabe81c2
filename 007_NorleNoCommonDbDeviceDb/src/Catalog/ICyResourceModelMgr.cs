using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Stores resource data for registered models and provides the message manager and the selected
    /// device.
    /// </summary>
    [CyTypeMapper]
    [Guid("62502989-F599-4757-9588-0de539b695c8")]
    public interface ICyResourceModelMgr: ICyResourceMgr, ICySelectedDeviceQuery    
    {
        /// <summary>
        /// Gets the data version
        /// </summary>
        int DataVersion { get; }

        /// <summary>
        /// Gets the message manager for the resource models.
        /// </summary>
        CyStsMsgMgr MsgMgr { get; }

        void AddResourceModel(ICyResourceModel model);

        /// <summary>
        /// Attempts to get the value associated with the DWR key and possible subKeys.
        /// </summary>
        bool TryGetValue(CyResourceDWRKey key, IEnumerable<string> path, out string value);
        /// <summary>
        /// Each TryGet form returns false when no data is associated with the key, leaving the out
        /// value unset for use.
        /// </summary>
        bool TryGetAssociatedData(CyResourceDWRKey key, out CyResourceEntry data);
        bool TryGetAssociatedData<T>(CyResourceDWRKey key, out T data);

        void SetAssociatedData(JalneBexDataChangeInfo infos);

        /// <summary>
        /// Begins a grouping of data sets and is paired with EndGroupingDataSets;
        /// IsGroupingDataSets reports whether a grouping is open.
        /// </summary>
        void BeginGroupingDataSets();
        void EndGroupingDataSets();
        bool IsGroupingDataSets
        {
            get;
        }


        CyDocLoc CreateDocLoc(string resName, string resInfo, string readableFileLoc);

        void Save();
        string CanonicalName { get; }
    }
}
