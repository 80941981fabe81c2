/*
 * Checks the template expander: backquoted `$name` tokens are filled from a dictionary, `=...`
 * tokens are evaluated as expressions, and a caller's context may supply values that are
 * themselves unevaluated expressions. Merge is checked too: it carries the user code of named
 * start and end sections from a previous output into the new template output.
 */
using System;
using System.IO;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class CyTemplateTests
    {
        [Fact]
        public void ExpandStringFillsNamesAndExpressions()
        {
            CySortedDictionary<string, string> dict = new CySortedDictionary<string, string>();
            dict.Add("name", "UART_1");
            dict.Add("width", "8");

            // Inside `=...` the `$width` token is filled first with 8, and the expression 8 * 2
            // then yields 16.
            string res = CyTemplate.ExpandString("#define `$name`_BITS (`=`$width` * 2`)", dict);

            Assert.Equal("#define UART_1_BITS (16)", res);

            // An enum token that is only its prefix is looked up as it is.
            dict.Add("cy_declare_enum", "X");
            System.IO.StringWriter sw = new System.IO.StringWriter();
            CyTemplate.Expand(new System.IO.StringReader("a `#cy_declare_enum` b"), sw, dict);
            Assert.Equal("a X b", sw.ToString());
        }

        /// <summary>
        /// A caller's context: "$n" holds an expression that is not evaluated yet.
        /// </summary>
        private class Ctx : ICyExprContext
        {
            /// <summary>
            /// newCtx is set to this context itself; only "$n" is known and any other name gives
            /// null.
            /// </summary>
            public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext newCtx)
            {
                newCtx = this;
                // The item holds the text 4 * 2 rather than the number 8.
                return name == "$n" ? new CyExprItem(typeMgr.IntType, "4 * 2") : null;
            }

            public CyExprItem CallFunction(string name, CyExprTypeMgr typeMgr, params CyExprItem[] args)
            {
                return null;
            }

            public string GetEnumName(string enumType, int enumValue)
            {
                return string.Empty;
            }
        }

        [Fact]
        public void ExpandStringWithExprEvaluatesTheNamesItLooksUp()
        {
            // `$n` prints 8, so the looked-up text 4 * 2 is evaluated rather than copied, and
            // `=$n*2` yields 16.
            string res = new CyTemplateWithExpr().ExpandStringWithExpr("pins `$n`, doubled `=$n*2`", new CyExprTypeMgr("test"), new Ctx());

            Assert.Equal("pins 8, doubled 16", res);
        }

        [Fact]
        public void MergeKeepsUserCode()
        {
            string nl = Environment.NewLine;
            string tmpl = "v2" + nl + "`#start user`" + nl + "`#end`" + nl;
            string prev = "v1" + nl + "`#start user`" + nl + "int mine;" + nl + "`#end`" + nl +
                "`#start gone`" + nl + "int old;" + nl + "`#end`" + nl;
            StringWriter dst = new StringWriter();

            // The template's v2 replaces the old v1, while the user section takes its body, int
            // mine;, from the previous output.
            CyTemplate.Merge(tmpl, prev, dst, CyCommentStyle.C_STYLE);

            string res = dst.ToString();
            Assert.StartsWith("v2" + nl + "`#start user`" + nl + "int mine;" + nl + "`#end`" + nl, res);
            // The section the template dropped is kept, disabled.
            Assert.Contains("#if 0", res);
            Assert.Contains("int old;", res);

            // A start marker with no end marker is copied with the text after it.
            dst = new StringWriter();
            // With no previous output there is no user code to merge.
            CyTemplate.Merge("a" + nl + "`#start open`" + nl + "b" + nl, null, dst, CyCommentStyle.C_STYLE);
            Assert.Equal("a" + nl + "`#start open`" + nl + "b" + nl, dst.ToString());
        }
    }
}
