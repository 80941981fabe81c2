/*
 * Declares the debugger automation calls for run to cursor and set next instruction, each
 * returning a CyAutoErr.
 */
namespace NorleNo.JalneMex {
    public interface ICyAutoDbgClient {
        CyAutoErr RunToCursor();
        CyAutoErr SetNextInstruction();
    }
}
