using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Contract for a model that edits one resource type's settings. It is IDisposable, so whoever
    /// creates a model also disposes it.
    /// </summary>
    [CyTypeMapper]
    [Guid("04819277-AC9A-44F7-8AE0-2636C28C2D17")]
    public interface ICyResourceModel: IDisposable
    {
        ICyResourceModelMgr DWRMgr { get; }

        /// <summary>
        /// Identifies which resource this model edits and which change notifications concern it.
        /// </summary>
        CyResourceType ResourceType { get; }

        string ResourceLocalizedName { get; }
        
        event EventHandler ModelChanged;

        event EventHandler ErrorsChanged;

        CyStsMsgNoticeSet NoticeSet
        {
            get;
        }

        /// <summary>
        /// Receives the resource types affected by a change, together with the kind of change.
        /// </summary>
        void DataChanged(IEnumerable<CyResourceType> resources, JalneBexChangeType changeType);
        /// <summary>
        /// Pushes the model's pending edits into the manager that owns the stored data.
        /// </summary>
        void SaveAllDataInDWRMgr();
        void HandleProjectFullyLoaded();
        void FitterDataChanged(string fitterDBPath);
        /// <summary>
        /// Lets the model rewrite its stored data through the supplied fixup object.
        /// </summary>
        void PerformDataFixup(IJalneBexDataFixup dataFixup);
        /// <summary>
        /// Called when SDWR file is updated.
        /// udpates linkage between CYI and its INST_GUID associated with all resource parameters.
        /// </summary>
        /// <param name="oldInstGuidPath">Path to the project's old instance global unique identifier</param>
        /// <param name="newInstGuidPath">Path to the project's new instance global unique identifier</param>
        bool UpdateInstGuidKey(string oldInstGuidPath, string newInstGuidPath);

        /// <summary>
        /// Creates automation model (and its UI).
        /// </summary>
        /// <returns>Automation model.</returns>
        ICyAutoDwrCategory CreateAutoModel();

        /// <summary>
        /// Returns heading pairs as key and value strings.
        /// </summary>
        IList<KeyValuePair<string, string>> GetHeaders();
    }
}
