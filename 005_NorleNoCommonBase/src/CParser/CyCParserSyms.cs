/*
 * Holds the integer symbol codes that the C parser uses to identify each kind of token. The values
 * run contiguously from 0 to 89, and each value is used by exactly one constant. Because these are
 * C# const fields, their values are copied into any assembly that uses them at compile time. A
 * renumbered constant therefore only reaches other code once that code is rebuilt.
 */
namespace NorleNo.Common.Base.CParser
{
    // These are all the symbols defined by the C parser.  Each is a final value and there are no conflicts since
    // their value is unique.
    public class CyCParserSyms
    {
        public const int COLON          = 65;
        public const int STRING_LITERAL = 87;
        public const int LT             = 80;
        public const int AND_OP         = 55;
        public const int AMPR           = 72;
        public const int EXTERN         = 15;
        public const int CHAR           = 6;
        public const int ADD_ASSIGN     = 42;
        public const int GT             = 81;
        public const int ELLIPSIS       = 39;
        /// <summary>
        /// IDENTIFIER, CONSTANT, STRING_LITERAL and TYPEDEF_NAME take the codes 85 to 88, which sit
        /// after the operator and punctuation codes 39 to 84.
        /// </summary>
        public const int IDENTIFIER     = 85;
        public const int DEFAULT        = 10;
        public const int CLOSE_PAREN    = 68;
        public const int ELSE           = 13;
        public const int SIZEOF         = 29;
        public const int CASE           = 5;
        /// <summary>
        /// EOF has the lowest code, 0. It is followed by error at 1, and then by the keyword codes
        /// 2 to 38.
        /// </summary>
        public const int EOF            = 0;
        public const int AND_ASSIGN     = 47;
        public const int GE_OP          = 58;
        public const int PERIOD         = 71;
        public const int SWITCH         = 32;
        public const int FLOAT          = 16;
        public const int PERCENT        = 79;
        public const int MOD_ASSIGN     = 46;
        public const int EQUALS         = 66;
        public const int ENUM           = 14;
        public const int SEMI           = 61;
        public const int SHORT          = 27;
        public const int EQ_OP          = 59;
        public const int MUL_ASSIGN     = 44;
        public const int REGISTER       = 24;
        public const int BOOL           = 3;
        /// <summary>
        /// Lower-case unlike the other names; it has the value 1, between EOF and AUTO.
        /// </summary>
        public const int error          = 1;
        public const int DO             = 11;
        public const int VOID           = 36;
        /// <summary>
        /// TYPEDEF_NAME has its own code, separate from IDENTIFIER (88 against 85), so code that
        /// checks for one will not match the other.
        /// </summary>
        public const int TYPEDEF_NAME   = 88;
        public const int INT            = 22;
        public const int VOLATILE       = 37;
        public const int INLINE         = 21;
        public const int FWD_SLASH      = 78;
        public const int ASTERISK       = 77;
        public const int PIPE           = 83;
        /// <summary>
        /// UNKNOWN holds the highest code, 89, so every symbol value here is between 0 and 89.
        /// </summary>
        public const int UNKNOWN        = 89;
        public const int CONTINUE       = 9;
        public const int PLUS           = 76;
        public const int LEFT_ASSIGN    = 41;
        public const int BREAK          = 4;
        public const int LE_OP          = 57;
        public const int WHILE          = 38;
        public const int MINUS          = 75;
        public const int CLOSE_SQUARE   = 70;
        public const int DEC_OP         = 53;
        public const int LONG           = 23;
        public const int STATIC         = 30;
        public const int CONSTANT       = 86;
        public const int TYPEDEF        = 33;
        /// <summary>
        /// The keyword codes run alphabetically from AUTO at 2 to WHILE at 38, even though the
        /// lines here are not in numeric order.
        /// </summary>
        public const int AUTO           = 2;
        public const int DOUBLE         = 12;
        public const int SUB_ASSIGN     = 43;
        public const int XOR_ASSIGN     = 48;
        public const int COMPLEX        = 7;
        public const int DIV_ASSIGN     = 45;
        public const int GOTO           = 18;
        public const int RIGHT_ASSIGN   = 40;
        public const int LEFT_OP        = 51;
        public const int TILDE          = 74;
        public const int CARET          = 82;
        public const int IMAGINARY      = 20;
        public const int CLOSE_BRACE    = 63;
        public const int IF             = 19;
        public const int EXCLAIM        = 73;
        public const int RETURN         = 26;
        public const int QMARK          = 84;
        public const int PTR_OP         = 54;
        public const int OPEN_BRACE     = 62;
        public const int OR_ASSIGN      = 49;
        public const int UNSIGNED       = 35;
        public const int RIGHT_OP       = 50;
        public const int STRUCT         = 31;
        public const int OPEN_SQUARE    = 69;
        public const int UNION          = 34;
        public const int SIGNED         = 28;
        public const int OR_OP          = 56;
        public const int OPEN_PAREN     = 67;
        public const int RESTRICT       = 25;
        public const int NE_OP          = 60;
        public const int COMMA          = 64;
        public const int FOR            = 17;
        public const int CONST          = 8;
        public const int INC_OP         = 52;
    }
}
