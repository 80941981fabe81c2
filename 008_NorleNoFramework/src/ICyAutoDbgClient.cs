using NorleNo.JalneMex;

namespace NorleNo.Framework {
    /// <summary>
    /// Debugger commands exposed to automation; each returns an automation error status.
    /// </summary>
    public interface ICyAutoDbgClient {
        CyAutoErr RunToCursor();
        CyAutoErr SetNextInstruction();
    }
}
