/*
 * Names C's assignment operators: plain assignment and each compound form, such as multiply, shift
 * and bitwise assignment.
 */
namespace NorleNo.Common.Base.CParser
{
    // ------------------------------------------------------------------------
    public enum CyCAssignOpFlavor
    {
        ASSIGN,
        MUL_ASSIGN,
        DIV_ASSIGN,
        MOD_ASSIGN,
        ADD_ASSIGN,
        SUB_ASSIGN,
        LEFT_ASSIGN,
        RIGHT_ASSIGN,
        AND_ASSIGN,
        XOR_ASSIGN,
        OR_ASSIGN,
    }
}
