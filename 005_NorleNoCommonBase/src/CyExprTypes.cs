/*
 * Types for evaluating expressions: the kinds of value a result can have, a context that resolves
 * names, function calls and enum names during evaluation, and the evaluator interface itself. The
 * file also has the token codes and the input interface used by a yacc-style parser, with a
 * delegate for reporting errors at a location.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    [Guid("2B2080E4-85F1-4e8c-B8C2-A707460BAB09")]
    [CyTypeMapper]
    public enum CyExprKind
    {
        /// <summary>
        /// Members are numbered implicitly from 0 in order; INT64 and UINT64 come after STRING, so
        /// the numbering does not follow integer width.
        /// </summary>
        BOOL,
        ENUM,
        ERROR,
        FLOAT,
        INT8,
        UINT8,
        INT16,
        UINT16,
        INT,
        INT32,
        UINT32,
        STRING,
        INT64,
        UINT64,
    }

    // ------------------------------------------------------------------------
    public enum CyExprStringType
    {
        /// <summary>
        /// This enum has no ENUM, ERROR, STRING, INT64 or UINT64 members, unlike CyExprKind, and
        /// its values differ from CyExprKind's from FLOAT on.
        /// </summary>
        BOOL,
        FLOAT,
        INT8,
        UINT8,
        INT16,
        UINT16,
        INT,
        INT32,
        UINT32,
        OTHER,
    }

    // ------------------------------------------------------------------------
    // Context used to resolve names and functions while evaluating
    // ------------------------------------------------------------------------
    public interface ICyExprContext
    {
        /// <summary>
        /// Besides the found item, Lookup hands back an ICyExprContext through newCtx.
        /// </summary>
        CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx);
        CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args);
        string GetEnumName(string enumType, int enumValue);
    }

    // ------------------------------------------------------------------------
    // Expression evaluator
    // ------------------------------------------------------------------------
    public interface ICyExprEval
    {
        CyExprTypeMgr TypeMgr
        {
            get;
        }

        CyExprItem Evaluate(CyExprType type, string expr, ICyExprContext ctx);
        CyExprItem Evaluate(string expr, ICyExprContext ctx);
        void Evaluate(CyExprItem item, ICyExprContext ctx);
        /// <summary>
        /// Interpolate comes in two forms: one reports problems through a CyErr out parameter and
        /// one has no error output.
        /// </summary>
        string Interpolate(string value, ICyExprContext ctx, out CyErr err);
        string Interpolate(string value, ICyExprContext ctx);
    }

    // ------------------------------------------------------------------------
    // Parser support
    // ------------------------------------------------------------------------
    public delegate void PrintErrorDelegate(location loc, string msg);

    public interface yyInput
    {
        int token();
        object yyval();
        location yyloc();
    }

    public enum yytokentype
    {
        EOF = 0,
        /// <summary>
        /// Named tokens start at 258, above the range 0 to 255 that single characters can use in
        /// yacc-style parsers. Each later member counts up by one, so RPAREN is 259 and UNARY is
        /// 306.
        /// </summary>
        LPAREN = 258,
        RPAREN,
        PLUS,
        MINUS,
        DOLLAR,
        STAR,
        FSLASH,
        PERCENT,
        COMMA,
        USCORE,
        QMARK,
        COLON,
        AMPR,
        PIPE,
        CARET,
        TILDE,
        EXLM,
        LTHAN,
        GTHAN,
        OR,
        AND,
        LSH,
        RSH,
        LT_EQ,
        GT_EQ,
        EQUAL,
        NOTEQUAL,
        INC,
        DEC,
        SEMI,
        STRCAT,
        STR_EQ,
        STR_NE,
        STR_LT,
        STR_GT,
        STR_LE,
        STR_GE,
        CAST,
        TRUE,
        FALSE,
        INTEGER,
        FLOAT,
        IDENT,
        EXT_IDENT,
        QSTRING,
        ERROR,
        DEC_PRE,
        INC_PRE,
        UNARY,
    }
}
