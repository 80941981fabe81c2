/*
 * Command target that runs a clicked command's handler and says which command IDs it accepts.
 */
using System;

namespace NorleNo.Framework {
    public interface ICyCommandTarget {
        void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e);
        bool IsValid(CyCommandID commandId);
    }
}
