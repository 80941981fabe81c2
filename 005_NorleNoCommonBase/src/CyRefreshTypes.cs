/*
 * Declares the actions a refresh can concern and a ticket naming the action, the project and a
 * component. It also declares a client interface that receives tickets as a list, so several
 * refreshes are processed in one call.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    public enum CyRfrMgrAction
    {
        AppRefresh,
        PathRefresh,
        LibRefresh,
        ComponentUpdated,
        SymbolUpdated,
        LibQueryUpdated,
        PTCRefresh,
        InstsRequireRefresh,
        SchemUpdated,
        DeviceChanged,
        PrjGlblSettingsUpdated,
        CyExplorerNodeStateChange,
        BtldrDataUpdated,
        ProjectBuildComplete,
        ToolChainContextUpdated,
        CompCatalgContextChanged,
        /// <summary>
        /// Members are numbered implicitly, so new_flag and the members after it change value if
        /// anything is inserted earlier.
        /// </summary>
        new_flag,
        delayedActiveProject_update,
        Debug_Data_Changed,
    }

    // ------------------------------------------------------------------------
    public interface ICyRfrTkt
    {
        CyRfrMgrAction RfrAction
        {
            get;
        }

        ICyProjectMarker Project
        {
            get;
        }

        string ComponentName
        {
            get;
        }
    }

    // ------------------------------------------------------------------------
    public interface ICyRfrReceivingClient
    {
        void ProcessTkt(List<ICyRfrTkt> rfrInfos);
    }
}
