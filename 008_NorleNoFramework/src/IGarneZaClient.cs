/*
 * Client side of a debugger link: it attaches to or detaches from a provider and creates an
 * automation client proxy.
 */
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework {
    public interface IGarneZaClient {
        void AttachProvider(IGarneZaProvider provider);
        void DetachProvider();

        ICyAutoDbgClient CreateAutomationDbgClientProxy();
    }
}
