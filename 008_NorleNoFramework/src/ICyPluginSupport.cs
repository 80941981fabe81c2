/*
 * Plugin lifecycle contract: Init with the framework, post-load init, a Closing vote that may
 * cancel, then Closed.
 */
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public enum CyClosingResult
    {
        Cancel, Ok
    }

    public interface ICyPlugin
    {
        void PostPluginsLoadedInit();

        CyPluginInfo PluginInfo { get; }

        CyClosingResult Closing();

        void Closed();

        void Init(NorleNoFramework framework);
    }
}
