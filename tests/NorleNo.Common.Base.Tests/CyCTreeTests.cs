/*
 * Builds a small C syntax tree by hand, checks that its Code method prints it as formatted source,
 * and checks that CyCIdentiferExtractorVisitor collects only identifiers used without a visible
 * declaration. The helpers wrap text into symbols and build the literal, declarator,
 * type-specifier and assignment nodes the trees repeat. The same visitor instance is then fed two
 * more trees, so the names it finds accumulate across Accept calls.
 */
using System;
using System.Linq;
using NorleNo.Common.Base.CParser;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class CyCTreeTests
    {
        /// <summary>
        /// Every token, punctuation such as ";" and "(" included, is made with the IDENTIFIER kind
        /// and differs only in its text.
        /// </summary>
        private static CyCSymbol S(string text)
        {
            return new CyCSymbol(CyCParserSyms.IDENTIFIER, text);
        }

        private static CyCLiteralExpr Id(string name)
        {
            return new CyCLiteralExpr(CyCLiteralExprFlavor.IDENTIFIER, S(name));
        }

        private static CyCDeclarator Decl(string name)
        {
            return new CyCDeclarator(new CyCIdentifierDirectDeclarator(S(name)));
        }

        private static CyCDeclSpecifiers Int()
        {
            return new CyCSimpleTypeSpecifier(CyCTypeSpecifierFlavor.INT, S("int"));
        }

        /// <summary>
        /// Builds the statement "name op value;", used below for the for loop's initializer and its
        /// body.
        /// </summary>
        private static CyCExprStmt Assign(string name, CyCAssignOpFlavor flavor, string op, CyCAssignExpr value)
        {
            return new CyCExprStmt(new CyCAssignWithOpExpr(Id(name), new CyCAssignOp(flavor, S(op)), value), S(";"));
        }

        /// <summary>
        /// int f(int a) { int b = a * 2; for (i = 0; i &lt; b; i++) total += a[i]; return b + c; }
        /// </summary>
        [Fact]
        public void PrintsTreeAndFindsUndeclaredIdentifiers()
        {
            // A function declarator is an identifier declarator with a function suffix appended,
            // which prints as f(int a).
            CyCIdentifierDirectDeclarator name = new CyCIdentifierDirectDeclarator(S("f"));
            CyCParamDeclList parms = new CyCParamDeclList { new CyCParamDecl(Int(), Decl("a")) };
            name.Append(new CyCFunctionDirectDeclarator(S("("), new CyCParamTypeList(parms), S(")")));

            // Declares local b initialized to a * 2, so both b and the parameter a have
            // declarations in scope.
            CyCInitDeclaratorList init = new CyCInitDeclaratorList
            {
                new CyCInitDeclarator(Decl("b"), S("="), new CyCSingleInitializer(
                    new CyCBinaryWithOpExpr(Id("a"), CyCBinaryOpFlavor.MUL, S("*"),
                        new CyCLiteralExpr(CyCLiteralExprFlavor.CONSTANT, S("2")))))
            };
            // The loop uses i and total and the return uses c, none of them declared; these are
            // the names the visitor has to report.
            CyCBlockItemList items = new CyCBlockItemList
            {
                new CyCDecl(Int(), init, S(";")),
                new CyCForStmt(S("for"), S("("),
                    Assign("i", CyCAssignOpFlavor.ASSIGN, "=", new CyCLiteralExpr(CyCLiteralExprFlavor.CONSTANT, S("0"))),
                    new CyCExprStmt(new CyCBinaryWithOpExpr(Id("i"), CyCBinaryOpFlavor.LT, S("<"), Id("b")), S(";")),
                    new CyCPostIncDecExpr(Id("i"), CyCUnaryOpFlavor.POST_INC, S("++")), S(")"),
                    Assign("total", CyCAssignOpFlavor.ADD_ASSIGN, "+=", new CyCSubscriptExpr(Id("a"), S("["), Id("i"), S("]")))),
                new CyCReturnStmt(S("return"), new CyCBinaryWithOpExpr(Id("b"), CyCBinaryOpFlavor.ADD, S("+"), Id("c")), S(";")),
            };
            CyCFunctionDef fn = new CyCFunctionDef(Int(), new CyCDeclarator(name),
                new CyCCompoundStmt(S("{"), items, S("}")));

            string expected = string.Join(Environment.NewLine, new[]
            {
                "int f(int a)",
                "{",
                "    int b = a * 2;",
                "    for (i = 0; i < b; i++)",
                "        total += a[i];",
                "    return b + c;",
                "}",
            });
            // The expected text indents four spaces per level, puts braces on their own lines,
            // indents the single-statement loop body under the for, and has no trailing newline.
            Assert.Equal(expected, fn.Code(new CyPrintStyle()));

            CyCIdentiferExtractorVisitor visitor = new CyCIdentiferExtractorVisitor();
            fn.Accept(visitor);
            // a, b and f are declared, so only c, i and total remain; OrderBy makes the check
            // independent of the order the visitor keeps names in.
            Assert.Equal(new[] { "c", "i", "total" }, visitor.Identifiers.OrderBy(s => s));
            // i is used four times, in i = 0, i < b, i++ and a[i], and each use is kept as its own
            // symbol.
            Assert.Equal(4, visitor.GetSymbolsForIdentifier("i").Count());

            // int p(int a); int g() { return a; }: a parameter is no name of the file's scope.
            CyCIdentifierDirectDeclarator proto = new CyCIdentifierDirectDeclarator(S("p"));
            // Prototype p(int a): its parameter a is declared only inside the prototype's
            // parameter list.
            proto.Append(new CyCFunctionDirectDeclarator(S("("), new CyCParamTypeList(new CyCParamDeclList { new CyCParamDecl(Int(), Decl("a")) }), S(")")));
            new CyCDecl(Int(), new CyCInitDeclaratorList { new CyCInitDeclarator(new CyCDeclarator(proto)) }, S(";")).Accept(visitor);
            CyCIdentifierDirectDeclarator g = new CyCIdentifierDirectDeclarator(S("g"));
            g.Append(new CyCFunctionDirectDeclarator(S("("), S(")")));
            // g returns a with no declaration of its own, so a is now reported; the names from the
            // first tree stay, giving a, c, i and total.
            new CyCFunctionDef(Int(), new CyCDeclarator(g), new CyCCompoundStmt(S("{"),
                new CyCBlockItemList { new CyCReturnStmt(S("return"), Id("a"), S(";")) }, S("}"))).Accept(visitor);
            Assert.Equal(new[] { "a", "c", "i", "total" }, visitor.Identifiers.OrderBy(s => s));
        }
    }
}
