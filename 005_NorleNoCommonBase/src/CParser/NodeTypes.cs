/*
 * Defines syntax-tree nodes for C struct member declarations, labeled statements, enum specifiers,
 * declarators and binary expressions. Each node keeps its tokens and child nodes in public fields
 * that its constructor sets. Code(style) rebuilds source text by joining the children's Code
 * output with fixed spacing, and the shared CyPrintStyle carries the indentation level from call
 * to call. Accept calls the visitor's method for the concrete node, and AcceptChildren walks the
 * child nodes in source order so a visitor can decide whether to descend.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCStructDecl : CyCASTNode
    {
        public CyCTypeSpecQualList m_specsAndQuals;
        public CyCStructDeclaratorList m_declarators;
        public CyCSymbol m_semi;

        public CyCStructDecl(CyCTypeSpecQualList specsAndQuals, CyCStructDeclaratorList declarators, CyCSymbol semi)
        {
            m_specsAndQuals = specsAndQuals;
            m_declarators = declarators;
            m_semi = semi;
        }

        /// <summary>
        /// Emits the specifiers, one space, the declarators, then the semicolon with no space
        /// before it, so "int", "x, y" and ";" give "int x, y;".
        /// </summary>
        public override string Code(CyPrintStyle style)
        {
            return m_specsAndQuals.Code(style) + " " +
                m_declarators.Code(style) + m_semi.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitStructDecl(this);
        }

        /// <summary>
        /// Only the two lists are visited; the semicolon token is not passed to the visitor.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_specsAndQuals.Accept(visitor);
            m_declarators.Accept(visitor);
        }
    }

    [DebuggerDisplay("{Code()}")]
    public class CyCLabelTgtStmt : CyCLabeledStmt
    {
        public CyCSymbol m_name;
        public CyCSymbol m_colon;
        public CyCStmt m_stmt;

        public CyCLabelTgtStmt(CyCSymbol name, CyCSymbol colon, CyCStmt stmt)
        {
            m_name = name;
            m_colon = colon;
            m_stmt = stmt;
        }

        /// <summary>
        /// Prints a literal ": " after the label name instead of m_colon's own text, so "done" and
        /// "return 0;" give "done: return 0;".
        /// </summary>
        public override string Code(CyPrintStyle style)
        {
            return m_name.Code(style) + ": " +
                m_stmt.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitLabelTgtStmt(this);
        }

        /// <summary>
        /// Visits only the labeled statement; the name and colon tokens are skipped.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_stmt.Accept(visitor);
        }
    }

    [DebuggerDisplay("{Code()}")]
    public class CyCEnumSpecifier : CyCTypeSpecifier
    {
        public CyCSymbol m_enum;
        public CyCSymbol m_name;
        public CyCSymbol m_openBrace;
        public CyCEnumeratorList m_enumerators;
        public CyCSymbol m_comma;
        public CyCSymbol m_closeBrace;

        /// <summary>
        /// The constructor overloads cover enum forms with or without a tag name and with or
        /// without a trailing comma; each one chains to the six-argument constructor and leaves the
        /// absent parts null.
        /// </summary>
        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol name)
            : this(enumKwd, name, null, null, null, null)
        {
        }

        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol openBrace,
                CyCEnumeratorList enums, CyCSymbol closeBrace)
            : this(enumKwd, null, openBrace, enums, null, closeBrace)
        {
        }

        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol name,
                CyCSymbol openBrace, CyCEnumeratorList enums,
                CyCSymbol closeBrace)
            : this(enumKwd, name, openBrace, enums, null, closeBrace)
        {
        }

        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol openBrace,
                CyCEnumeratorList enums, CyCSymbol comma, CyCSymbol closeBrace)
            : this(enumKwd, null, openBrace, enums, comma, closeBrace)
        {
        }

        public CyCEnumSpecifier(CyCSymbol enumKwd, CyCSymbol name,
                CyCSymbol openBrace, CyCEnumeratorList enums,
                CyCSymbol comma, CyCSymbol closeBrace)
        {
            m_enum = enumKwd;
            m_name = name;
            m_openBrace = openBrace;
            m_enumerators = enums;
            m_comma = comma;
            m_closeBrace = closeBrace;
        }

        public override string Code(CyPrintStyle style)
        {
            StringBuilder s = new StringBuilder();
            s.Append(m_enum.Code(style));
            s.Append(ToCodeNullSafe(style, " ", m_name));

            if (m_openBrace != null)
            {
                s.Append(Environment.NewLine);
                s.Append(m_openBrace.Code(style));
                // Indentation goes up after the open brace so the enumerators print one level
                // deeper. It goes down before the close brace so that brace lines up with the
                // keyword. Both steps rely on the same style object being passed through.
                style.IncrIndent();
            }

            s.Append(ToCodeNullSafe(style, Environment.NewLine, m_enumerators));

            if (m_closeBrace != null)
            {
                s.Append(Environment.NewLine);
                style.DecrIndent();
                s.Append(m_closeBrace.Code(style));
            }

            s.Append(TrailingText(style));
            return s.ToString();
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitEnumSpecifier(this);
        }

        /// <summary>
        /// Enumerators are visited only when a braced body exists, since the plain "enum name" form
        /// has none; the base walk runs afterwards.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            if (m_enumerators != null)
            {
                m_enumerators.Accept(visitor);
            }
            base.AcceptChildren(visitor);
        }
    }

    [DebuggerDisplay("{Code()}")]
    public class CyCDeclarator : CyCASTNode
    {
        public CyCPointer m_pointer;
        public CyCDirectDeclarator m_directDeclarator;

        public CyCDeclarator(CyCDirectDeclarator directDecl)
            : this(null, directDecl)
        {
        }

        public CyCDeclarator(CyCPointer ptr, CyCDirectDeclarator directDecl)
        {
            m_pointer = ptr;
            m_directDeclarator = directDecl;
        }

        /// <summary>
        /// The pointer prefix is placed directly before the direct declarator with no separator, so
        /// "*" and "p" give "*p".
        /// </summary>
        public override string Code(CyPrintStyle style)
        {
            return ToCodeNullSafe(style, m_pointer) + m_directDeclarator.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitDeclarator(this);
        }

        /// <summary>
        /// Only the direct declarator is visited; the pointer part is not handed to the visitor.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_directDeclarator.Accept(visitor);
        }
    }

    [DebuggerDisplay("{Code()}")]
    public class CyCBinaryWithOpExpr : CyCBinaryExpr
    {
        public CyCExpr m_left;
        public CyCBinaryOp m_op;
        public CyCExpr m_right;

        /// <summary>
        /// The operator flavor and its token are wrapped in a new CyCBinaryOp that belongs to this
        /// node.
        /// </summary>
        public CyCBinaryWithOpExpr(CyCExpr left, CyCBinaryOpFlavor opFlavor,
            CyCSymbol opSymbol, CyCExpr right)
        {
            m_left = left;
            m_op = new CyCBinaryOp(opFlavor, opSymbol);
            m_right = right;
        }

        /// <summary>
        /// Single spaces separate the operands from the operator, so "a", "+" and "b" print as "a +
        /// b". No parentheses are added, so grouping shows only in the tree structure.
        /// </summary>
        public override string Code(CyPrintStyle style)
        {
            return m_left.Code(style) + " " + m_op.Code(style) + " " +
                m_right.Code(style);
        }

        /// <summary>
        /// Dispatches to VisitBinaryExpr, the visitor method for the general binary-expression
        /// kind.
        /// </summary>
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitBinaryExpr(this);
        }

        /// <summary>
        /// Visits the left operand, then the right one; the operator node is not visited.
        /// </summary>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_left.Accept(visitor);
            m_right.Accept(visitor);
        }
    }
}
