/*
 * Exercises the expression evaluator on four fronts: the results and type names of a range of
 * expressions, conversion to a requested type, backtick interpolation, and errors. Errors come
 * back as error-typed values rather than exceptions, except that Interpolate throws. The nested
 * Ctx supplies one name and one function, so the evaluator's lookups and calls route back to the
 * test.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class CyExprEvalTests
    {
        /// <summary>
        /// A caller's context: one name holding an unevaluated expression and one function.
        /// </summary>
        private class Ctx : ICyExprContext
        {
            /// <summary>
            /// $x comes back as an int item holding the text 3 + 4, which the evaluator then
            /// evaluates itself, so $x * 2 gives 14.
            /// </summary>
            public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
            {
                newCtx = this;
                return name == "$x" ? new CyExprItem(typeMgr.IntType, "3 + 4") : null;
            }

            /// <summary>
            /// Only max is known. It reads both arguments as Int32 and returns the larger, so
            /// max(4, 9) - 1 gives 8. Any other name gets null.
            /// </summary>
            public CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                if (name != "max")
                {
                    return null;
                }
                CyExprItem res = new CyExprItem(typeMgr.Int32Type, name);
                res.SetValue(Math.Max(args[0].GetValueAsInt32(), args[1].GetValueAsInt32()));
                return res;
            }

            public string GetEnumName(string enumType, int enumValue)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Each evaluator is created from this manager, and Ctx builds its results from the same
        /// manager through its typeMgr argument.
        /// </summary>
        private readonly CyExprTypeMgr m_mgr = new CyExprTypeMgr("test");

        /// <summary>
        /// Traces: 7.0 / 2 * 2 stays float and gives 7. A numeric string times 2 becomes float 5.
        /// 0x10 | 1u gives uint32 17. Casting 258 to uint8 wraps to 2. lt compares strings, so "10"
        /// lt "9" is true. The dot operator joins v and 3 into v3.
        /// </summary>
        [Theory]
        [InlineData("1 + 2 * 3", "7", "int32")]
        [InlineData("7.0 / 2 * 2", "7", "float")]
        [InlineData("\"2.5\" * 2", "5", "float")]
        [InlineData("0x10 | 1u", "17", "uint32")]
        [InlineData("cast(uint8, 258)", "2", "uint8")]
        [InlineData("2 < 3 && \"10\" lt \"9\"", "true", "bool")]
        [InlineData("\"v\" . (1 + 2)", "v3", "string")]
        [InlineData("1 ? \"yes\" : \"no\"", "yes", "string")]
        [InlineData("$x * 2", "14", "int32")]
        [InlineData("max(4, 9) - 1", "8", "int32")]
        public void EvaluatesExpressions(string expr, string value, string type)
        {
            CyExprItem res = CyExprEval.Create(m_mgr).Evaluate(expr, new Ctx());
            Assert.Equal(type, res.ValueType.Name);
            Assert.Equal(value, res.GetValueAsString());
        }

        [Fact]
        public void ConvertsToTheAskedType()
        {
            ICyExprEval ee = CyExprEval.Create(m_mgr);
            // true converts to 1, so true + 1 is 2, which is then converted to UInt16. The
            // comparison 2 > 1 likewise converts to 1.
            Assert.Equal((ushort)2, ee.Evaluate(m_mgr.UInt16Type, "true + 1", null).GetValueAsUInt16());
            Assert.Equal(1u, ee.Evaluate(m_mgr.UInt32Type, "2 > 1", null).GetValueAsUInt32());
            // Text between backquotes that starts with = is evaluated and spliced in, so 1 + 2
            // becomes 3 between a and b.
            Assert.Equal("a3b", ee.Interpolate("a`=1 + 2`b", null));

            CyExprTypeEnum color = new CyExprTypeEnum("color", m_mgr, new Dictionary<string, int> { { "red", 0 }, { "green", 1 } });
            // 2 - 1 is 1, which converts to the enum member with that value, green.
            Assert.Equal("green", ee.Evaluate(color, "2 - 1", null).GetValueAsEnum(null).Name);
        }

        [Fact]
        public void ErrorsBecomeErrorValues()
        {
            ICyExprEval ee = CyExprEval.Create(m_mgr);
            // A trailing operator gives an error value whose message starts with Syntax error.
            CyExprItem syntax = ee.Evaluate("1 +", null);
            Assert.True(syntax.ValueType.IsErrorType);
            Assert.StartsWith("Syntax error", syntax.GetValueAsError().Message);

            CyExprTypeEnum color = new CyExprTypeEnum("color", m_mgr, new Dictionary<string, int> { { "red", 0 } });
            CyExprItem mismatch = ee.Evaluate(color, "\"purple\"", null);
            Assert.True(mismatch.ValueType.IsErrorType);
            Assert.StartsWith("Type mismatch", mismatch.GetValueAsError().Message);

            Assert.Equal("Unknown name 'y'", ee.Evaluate("y + 1", null).GetValueAsError().Message);
            Assert.Equal("Shift can't be used with floating point types", ee.Evaluate("1.5 << 2", null).GetValueAsError().Message);
            // Interpolate does not return an error value: division by zero surfaces as a
            // FormatException.
            Assert.Throws<FormatException>(() => ee.Interpolate("`=1 / 0`", null));
        }
    }
}
