using System.Xml.Serialization;

namespace NorleNo.Framework {
    /// <summary>
    /// Serialised as XML along with its breakpoint.
    /// </summary>
    public interface ICyBreakpointFilter : IXmlSerializable {
        // Test if this filter applies to this breakpoint.
        // This function can throw exceptions.
        bool AppliesTo(ulong address, byte bit);

        // Evaluate if the breakpoint should trigger
        void ShouldBreakpointTrigger(IGarneZaProvider debuggerProvider, ICyBreakpoint bpt, CyBreakpointTriggerCallback cb);

        string DisplayString { get; }

        /// <summary>
        /// Clears any state the filter gathered while deciding whether to trigger.
        /// </summary>
        void ResetState();
    }
}
