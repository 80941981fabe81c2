/*
 * Evaluates expression strings to typed CyExprItem values. A new Parser is made for each
 * expression. It reads one token ahead and computes as it parses, and each binary operator changes
 * the item on its left in place, so no syntax tree is built. Names and functions are tried in the
 * caller's context first and then in the predefined set. A named item that is not yet evaluated is
 * evaluated in the context it came from. Syntax errors are thrown inside the parser and caught in
 * Run, and new values pass through CheckConversion, so callers get error-typed items; of the
 * public methods, only the two-argument Interpolate throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Expression evaluator. Parses the tokens of CyExprLexerNew with C precedence and computes
    /// the result with the CyExprItem operations as it goes. Names are looked up in the caller's
    /// context first, then among the predefined ones; syntax and type errors become error values.
    /// </summary>
    public class CyExprEval : ICyExprEval
    {
        /// <summary>
        /// Embedded expressions are written between "`=" and the next backtick, as in "size `=n*4`
        /// bytes".
        /// </summary>
        private const string INTERP_START = "`=";
        private const char INTERP_END = '`';

        /// <summary>
        /// Source of every type used by the parser, and of the last conversion error read by
        /// CheckConversion.
        /// </summary>
        private CyExprTypeMgr m_typeMgr;
        /// <summary>
        /// Fallback for names and functions that the caller's context does not resolve.
        /// </summary>
        private CyExprEvalPredefined m_predefined;

        private CyExprEval(CyExprTypeMgr typeMgr)
        {
            m_typeMgr = typeMgr;
            m_predefined = new CyExprEvalPredefined(typeMgr);
        }

        public static ICyExprEval Create(CyExprTypeMgr typeMgr)
        {
            // The only way to make an evaluator; callers see it through ICyExprEval.
            return new CyExprEval(typeMgr);
        }

        public CyExprTypeMgr TypeMgr
        {
            get { return m_typeMgr; }
        }

        /// <summary>
        /// The result keeps the given type; a value that can't take it becomes a type mismatch
        /// error.
        /// </summary>
        public CyExprItem Evaluate(CyExprType type, string expr, ICyExprContext ctx)
        {
            // The item carries the requested type and the source text, so Evaluate(item, ctx) sets
            // the value against that type.
            CyExprItem item = new CyExprItem(type, expr);
            Evaluate(item, ctx);
            return item;
        }

        /// <summary>
        /// The result has the type of its value.
        /// </summary>
        public CyExprItem Evaluate(string expr, ICyExprContext ctx)
        {
            // Unlike the other overloads, this one never interpolates, even when the text contains
            // "`=".
            CyExprItem res = new Parser(this, expr, ctx).Run();
            // The new item takes the type of the parsed result and records the source text.
            CyExprItem item = new CyExprItem(res.ValueType, expr);
            item.SetValue(res.GetValueAsObject());
            return item;
        }

        /// <summary>
        /// Sets the item's value from its expression, interpolated as text where the item asks for
        /// it.
        /// </summary>
        public void Evaluate(CyExprItem item, ICyExprContext ctx)
        {
            // An interpolated item ends up with either a string or the first error, and its text
            // is never parsed as one expression.
            if (item.UseInterpolation)
            {
                CyErr err;
                string text = Interpolate(item.Expression, ctx, out err);
                // The cast to object gives both branches of the ?: one type.
                item.SetValue(err.IsOk ? (object)text : err);
            }
            else
            {
                item.SetValue(new Parser(this, item.Expression, ctx).Run().GetValueAsObject());
            }
            // Runs on both paths, so a value the item's type can't hold becomes an error.
            CheckConversion(item);
        }

        /// <summary>
        /// Replaces each "`=expr`" in the text by the value of expr. An expression with an error
        /// leaves the error's message in the text; the first such error is returned in err.
        /// </summary>
        public string Interpolate(string value, ICyExprContext ctx, out CyErr err)
        {
            err = CyErr.Ok;
            StringBuilder sb = new StringBuilder(value.Length);
            // Example: for "a`=1+2`b", start is 1, the expression is "1+2" from 3 up to the
            // backtick at 6, and the result is "a3b".
            int pos = 0;
            int start;
            while ((start = value.IndexOf(INTERP_START, pos, StringComparison.Ordinal)) >= 0)
            {
                // The expression ends at the first backtick after "`=", so it can't contain a
                // backtick itself.
                int end = value.IndexOf(INTERP_END, start + INTERP_START.Length);
                if (end < 0)
                {
                    // With no closing backtick, the rest of the text is copied unchanged, so
                    // "a`=1" stays "a`=1".
                    break;
                }
                sb.Append(value, pos, start - pos);
                int exprStart = start + INTERP_START.Length;
                // Each piece is evaluated with the one-argument overload, so it keeps its own
                // value type before it is turned into text.
                CyExprItem item = Evaluate(value.Substring(exprStart, end - exprStart), ctx);
                if (item.ValueType.IsErrorType)
                {
                    if (err.IsOk)
                    {
                        // Only the first error is returned; later errors still put their messages
                        // into the text.
                        err = item.GetValueAsError();
                    }
                    sb.Append(item.GetValueAsError().Message);
                }
                else
                {
                    sb.Append(item.GetValueAsString());
                }
                // Scanning resumes just after the closing backtick.
                pos = end + 1;
            }
            // Copies the text after the last expression, or all of it when there is none.
            sb.Append(value, pos, value.Length - pos);
            return sb.ToString();
        }

        /// <exception cref="FormatException">An expression in the text has an error.</exception>
        public string Interpolate(string value, ICyExprContext ctx)
        {
            CyErr err;
            string res = Interpolate(value, ctx, out err);
            if (err.IsNotOk)
            {
                throw new FormatException(err.Message);
            }
            return res;
        }

        /// <summary>
        /// A value that its type could not convert is left as null; it becomes the mismatch error
        /// the type reported.
        /// </summary>
        private void CheckConversion(CyExprItem item)
        {
            // Error-typed items are skipped because their value is already the error.
            if (item.GetValueAsObject() == null && !item.ValueType.IsErrorType)
            {
                // Uses the type manager's last conversion error when there is one, and otherwise a
                // generic message naming the type.
                CyErr err = m_typeMgr.LastConversionError ??
                    new CyErr("Type mismatch: no {0} value", item.ValueType.Name);
                item.SetValue(err);
            }
        }

        /// <summary>
        /// One parse of one expression: precedence climbing over the lexer's tokens.
        /// </summary>
        private class Parser
        {
            private CyExprEval m_eval;
            private CyExprTypeMgr m_mgr;
            private ICyExprContext m_ctx;
            private CyExprLexerNew m_lexer;
            /// <summary>
            /// The current token, read one ahead; m_text holds its text.
            /// </summary>
            private yytokentype m_tok;
            private string m_text;

            public Parser(CyExprEval eval, string expr, ICyExprContext ctx)
            {
                m_eval = eval;
                m_mgr = eval.m_typeMgr;
                m_ctx = ctx;
                m_lexer = new CyExprLexerNew(new StringReader(expr), null);
            }

            public CyExprItem Run()
            {
                try
                {
                    // Loads the first token before parsing starts.
                    Next();
                    CyExprItem res = ParseBinary(0);
                    // Tokens left after a whole expression are an error, so "1 2" reports the
                    // unexpected '2'.
                    if (m_tok != yytokentype.EOF)
                    {
                        SyntaxError();
                    }
                    return res;
                }
                catch (FormatException ex)
                {
                    // Any syntax error ends the parse here, and what was computed so far is
                    // discarded.
                    return Value(m_mgr.ErrorType, new CyErr(ex.Message));
                }
            }

            private void Next()
            {
                m_tok = (yytokentype)m_lexer.token();
                m_text = (string)m_lexer.yyval();
            }

            private void Expect(yytokentype tok)
            {
                // Expect consumes the token only when it matches; otherwise SyntaxError throws.
                if (m_tok != tok)
                {
                    SyntaxError();
                }
                Next();
            }

            private void SyntaxError()
            {
                // At the end of input, the message says "end of expression"; otherwise it quotes
                // the token text.
                string found = (m_tok == yytokentype.EOF) ? "end of expression" : "'" + m_text + "'";
                throw new FormatException(string.Format("Syntax error at column {0}: unexpected {1}",
                    m_lexer.yyloc().begin.column + 1, found));
            }

            /// <summary>
            /// Binding strength of a binary operator, or -1 for any other token.
            /// </summary>
            private static int Precedence(yytokentype tok)
            {
                // A higher number binds tighter, in the order of C: ?: is loosest and *, / and %
                // are tightest. The string operators share levels with their numeric counterparts,
                // and STRCAT sits with + and -.
                switch (tok)
                {
                    case yytokentype.QMARK: return 1;
                    case yytokentype.OR: return 2;
                    case yytokentype.AND: return 3;
                    case yytokentype.PIPE: return 4;
                    case yytokentype.CARET: return 5;
                    case yytokentype.AMPR: return 6;
                    case yytokentype.EQUAL:
                    case yytokentype.NOTEQUAL:
                    case yytokentype.STR_EQ:
                    case yytokentype.STR_NE: return 7;
                    case yytokentype.LTHAN:
                    case yytokentype.GTHAN:
                    case yytokentype.LT_EQ:
                    case yytokentype.GT_EQ:
                    case yytokentype.STR_LT:
                    case yytokentype.STR_GT:
                    case yytokentype.STR_LE:
                    case yytokentype.STR_GE: return 8;
                    case yytokentype.LSH:
                    case yytokentype.RSH: return 9;
                    case yytokentype.PLUS:
                    case yytokentype.MINUS:
                    case yytokentype.STRCAT: return 10;
                    case yytokentype.STAR:
                    case yytokentype.FSLASH:
                    case yytokentype.PERCENT: return 11;
                    // -1 always ends the loop in ParseBinary, because minPrec is never below 0.
                    default: return -1;
                }
            }

            private CyExprItem ParseBinary(int minPrec)
            {
                // Example "1+2*3": left is 1; + at 10 parses its right side at 11, which takes 2*3
                // as 6, and then 1+6 gives 7.
                CyExprItem left = ParseUnary();
                int prec;
                // Consumes operators at least as strong as minPrec and leaves weaker ones to the
                // caller.
                while ((prec = Precedence(m_tok)) >= minPrec)
                {
                    yytokentype op = m_tok;
                    Next();
                    if (op == yytokentype.QMARK)
                    {
                        // Right associative: "a ? b : c ? d : e" is "a ? b : (c ? d : e)".
                        CyExprItem trueItem = ParseBinary(0);
                        // The true branch is parsed at level 0 and stops at the colon, because
                        // COLON is no operator.
                        Expect(yytokentype.COLON);
                        // Both branches are parsed and computed before QMarkColon picks one, so a
                        // function call in the branch not taken still runs.
                        left.QMarkColon(trueItem, ParseBinary(prec));
                    }
                    else
                    {
                        // Parsing the right side at prec+1 makes the operators left-associative:
                        // "8-4-2" computes 8-4 first and gives 2.
                        Apply(op, left, ParseBinary(prec + 1));
                    }
                }
                return left;
            }

            private void Apply(yytokentype op, CyExprItem left, CyExprItem right)
            {
                switch (op)
                {
                    // The right operand is already computed, so a call on the right runs whatever
                    // the left holds.
                    case yytokentype.OR: left.LogicalOr(right); break;
                    case yytokentype.AND: left.LogicalAnd(right); break;
                    case yytokentype.EQUAL: left.NumericEq(right); break;
                    case yytokentype.NOTEQUAL: left.NumericNe(right); break;
                    case yytokentype.LTHAN: left.NumericLt(right); break;
                    case yytokentype.GTHAN: left.NumericGt(right); break;
                    case yytokentype.LT_EQ: left.NumericLe(right); break;
                    case yytokentype.GT_EQ: left.NumericGe(right); break;
                    case yytokentype.STR_EQ: left.StringEq(right); break;
                    case yytokentype.STR_NE: left.StringNe(right); break;
                    case yytokentype.STR_LT: left.StringLt(right); break;
                    case yytokentype.STR_GT: left.StringGt(right); break;
                    case yytokentype.STR_LE: left.StringLe(right); break;
                    case yytokentype.STR_GE: left.StringGe(right); break;
                    case yytokentype.LSH: left.LeftShift(right); break;
                    case yytokentype.RSH: left.RightShift(right); break;
                    case yytokentype.PLUS: left.ArithAdd(right); break;
                    case yytokentype.MINUS: left.ArithSub(right); break;
                    case yytokentype.STRCAT: left.StringConcat(right); break;
                    case yytokentype.STAR: left.ArithMult(right); break;
                    case yytokentype.FSLASH: left.ArithDiv(right); break;
                    case yytokentype.PERCENT: left.ArithMod(right); break;
                    // Reached by & (AMPR), | (PIPE) and ^ (CARET); ?: never gets here.
                    default: Bitwise(op, left, right); break;
                }
            }

            /// <summary>
            /// &amp;, |, ^ and ~ on the 32 bits of the values; unsigned if either side is.
            /// </summary>
            private void Bitwise(yytokentype op, CyExprItem left, CyExprItem right)
            {
                // An error on the left stays as the result.
                if (left.ValueType.IsErrorType)
                {
                    return;
                }
                if (right != null && right.ValueType.IsErrorType)
                {
                    // An error on the right replaces the left value.
                    left.SetValue(right.GetValueAsError());
                    return;
                }
                // The result is unsigned if either side is unsigned.
                bool isUnsigned = left.ValueType.IsUnsignedIntegerType ||
                    (right != null && right.ValueType.IsUnsignedIntegerType);
                // Reinterprets the bits without an overflow check, so -1 becomes 0xFFFFFFFF.
                uint a = unchecked((uint)left.GetValueAsInt32());
                uint b = (right != null) ? unchecked((uint)right.GetValueAsInt32()) : 0;
                // For ~, right is null and b is 0, so the last branch gives ~a.
                uint res = (op == yytokentype.AMPR) ? a & b : (op == yytokentype.PIPE) ? a | b :
                    (op == yytokentype.CARET) ? a ^ b : ~a;
                // Examples: signed -1 & 0xF0 gives 240; ~0 gives -1 when signed and 4294967295
                // when unsigned.
                left.Morph(isUnsigned ? m_mgr.UInt32Type : m_mgr.Int32Type,
                    isUnsigned ? (object)res : unchecked((int)res));
            }

            private CyExprItem ParseUnary()
            {
                // Prefixes recurse, so "!-x" works, and they bind tighter than any binary
                // operator, so "-2*3" negates 2 before multiplying.
                yytokentype op = m_tok;
                CyExprItem item;
                switch (op)
                {
                    case yytokentype.MINUS:
                        Next();
                        item = ParseUnary();
                        // Negates the operand in place.
                        item.ArithNeg();
                        return item;
                    case yytokentype.PLUS:
                        Next();
                        return ParseUnary();
                    case yytokentype.EXLM:
                        Next();
                        item = ParseUnary();
                        item.LogicalNot();
                        return item;
                    case yytokentype.TILDE:
                        Next();
                        item = ParseUnary();
                        // A null right side selects ~.
                        Bitwise(op, item, null);
                        return item;
                    default:
                        return ParsePrimary();
                }
            }

            private CyExprItem ParsePrimary()
            {
                // Saved before Next overwrites m_text.
                string text = m_text;
                switch (m_tok)
                {
                    case yytokentype.INTEGER:
                        Next();
                        // An integer literal gets UInt32Type only when GetStringType classes its
                        // text as UINT32, and IntType otherwise.
                        return Value(CyExprType.GetStringType(text) == CyExprStringType.UINT32 ?
                            m_mgr.UInt32Type : m_mgr.IntType, text);
                    case yytokentype.FLOAT:
                        Next();
                        return Value(m_mgr.FloatType, text);
                    case yytokentype.QSTRING:
                        Next();
                        // The outer quotes are dropped and escaped quotes and backslashes
                        // restored, so a literal holding say \"hi\" gives say "hi".
                        return Value(m_mgr.StringType,
                            text.Substring(1, text.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\"));
                    case yytokentype.TRUE:
                    case yytokentype.FALSE:
                        Next();
                        // The text "true" or "false" is turned into a Bool value by SetValue.
                        return Value(m_mgr.BoolType, text);
                    case yytokentype.LPAREN:
                        Next();
                        // Parentheses restart at level 0, so any operator may appear inside them.
                        CyExprItem item = ParseBinary(0);
                        Expect(yytokentype.RPAREN);
                        return item;
                    case yytokentype.CAST:
                        return ParseCast();
                    case yytokentype.USCORE:
                        Next();
                        if (m_tok != yytokentype.IDENT)
                        {
                            SyntaxError();
                        }
                        // An underscore followed by an identifier becomes one name, "_" and "foo"
                        // giving "_foo"; anything else after the underscore is a syntax error.
                        text += m_text;
                        goto case yytokentype.EXT_IDENT;
                    case yytokentype.IDENT:
                    case yytokentype.EXT_IDENT:
                        Next();
                        // A name followed by "(" is a call, and any other name is looked up.
                        return (m_tok == yytokentype.LPAREN) ? ParseCall(text) : LookupName(text);
                    default:
                        SyntaxError();
                        // Never reached, because SyntaxError always throws; C# still requires a
                        // value on this path.
                        return null;
                }
            }

            /// <summary>
            /// cast(typename, expr)
            /// </summary>
            private CyExprItem ParseCast()
            {
                Next();
                Expect(yytokentype.LPAREN);
                // The type must be a single identifier that FindType knows; otherwise a syntax
                // error is reported at that token.
                CyExprType type = (m_tok == yytokentype.IDENT) ? m_mgr.FindType(m_text) : null;
                if (type == null)
                {
                    SyntaxError();
                }
                Next();
                Expect(yytokentype.COMMA);
                CyExprItem item = ParseBinary(0);
                Expect(yytokentype.RPAREN);
                // CheckConversion turns a value the target type can't hold into a mismatch error.
                item.Cast(type);
                m_eval.CheckConversion(item);
                return item;
            }

            private CyExprItem ParseCall(string name)
            {
                Next();
                List<CyExprItem> args = new List<CyExprItem>();
                // "f()" passes no arguments.
                if (m_tok != yytokentype.RPAREN)
                {
                    args.Add(ParseBinary(0));
                    while (m_tok == yytokentype.COMMA)
                    {
                        Next();
                        args.Add(ParseBinary(0));
                    }
                }
                Expect(yytokentype.RPAREN);

                // A context that returns null passes the call on to the predefined functions.
                CyExprItem res = (m_ctx != null) ? m_ctx.CallFunction(name, m_mgr, args.ToArray()) : null;
                if (res == null)
                {
                    res = m_eval.m_predefined.CallFunction(name, m_mgr, args.ToArray());
                }
                if (res == null)
                {
                    // An unknown function gives an error-typed item rather than an exception, so
                    // parsing goes on.
                    return Value(m_mgr.ErrorType, new CyErr("Unknown function '{0}'", name));
                }
                return Copy(res);
            }

            private CyExprItem LookupName(string name)
            {
                ICyExprContext found = null;
                // found receives the context that holds the name.
                CyExprItem item = (m_ctx != null) ? m_ctx.Lookup(name, m_mgr, out found) : null;
                if (item == null)
                {
                    // The predefined set also reports a context in found.
                    item = m_eval.m_predefined.Lookup(name, m_mgr, out found);
                }
                if (item == null)
                {
                    // An unknown name gives an error-typed item, like an unknown function.
                    return Value(m_mgr.ErrorType, new CyErr("Unknown name '{0}'", name));
                }
                if (!item.IsEvaluated)
                {
                    // Names inside the found item's expression are resolved where it was found.
                    m_eval.Evaluate(item, found);
                }
                return Copy(item);
            }

            /// <summary>
            /// Operations change the item on their left, so items owned by a context are copied.
            /// </summary>
            private CyExprItem Copy(CyExprItem item)
            {
                // The copy keeps only the type and the value, and its expression text is empty.
                return Value(item.ValueType, item.GetValueAsObject());
            }

            private CyExprItem Value(CyExprType type, object value)
            {
                CyExprItem item = new CyExprItem(type, string.Empty);
                item.SetValue(value);
                // Every literal and every copy is checked, so text its type can't convert becomes
                // a mismatch error.
                m_eval.CheckConversion(item);
                return item;
            }
        }
    }
}
