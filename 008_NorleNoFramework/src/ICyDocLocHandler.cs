/*
 * Handler, identified by a Guid, that processes a list of document locations with options to open,
 * focus and select them.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework {
    public interface ICyDocLocHandler {
        Guid Guid { get; }
        void HandleDocLocs(NorleNoFramework fwk, List<CyDocLoc> locs, bool openIfClosed, bool focusFirstDoc, bool selectLocRange, CyDocLocMgr.HandleDocLocsByFileDelegate h);
    }
}
