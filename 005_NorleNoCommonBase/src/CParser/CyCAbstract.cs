/*
 * Defines a parse result and several syntax-tree node types for a C parser. CyCParserResult
 * bundles an error count, the error list and the root of the tree. Each node renders its source
 * text through Code(style) by joining the text of its parts in order. Nodes take part in a visitor
 * pattern: Accept calls the visitor method for the node's own type, and AcceptChildren passes the
 * visitor on to the child nodes that carry expressions, skipping plain symbol tokens.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("ErrorCount={ErrorCount} *Code={Code()}")]
    public class CyCParserResult
    {
        int m_errorCount;
        IEnumerable<CyCError> m_errors;
        ICyCASTNode m_parseTree;

        public int ErrorCount
        {
            get { return m_errorCount; }
        }

        public IEnumerable<CyCError> Errors
        {
            get { return m_errors; }
        }

        public ICyCASTNode ParseTree
        {
            get { return m_parseTree; }
        }

        /// <summary>
        /// Stores the values exactly as given. errorCount is not derived from or checked against
        /// errors, so the caller must keep the two consistent.
        /// </summary>
        public CyCParserResult(int errorCount, IEnumerable<CyCError> errors, ICyCASTNode parseTree)
        {
            m_errorCount = errorCount;
            m_errors = errors;
            m_parseTree = parseTree;
        }
    }

    // 6.8 statements
    //   statement: Labeled | Compound | Expr | Selection | Iteration | Jmp
    [DebuggerDisplay("{Code()}")]
    public class CyCExprStmt : CyCStmt
    {
        public CyCExpr m_expr;
        public CyCSymbol m_semi;

        /// <summary>
        /// Builds an empty statement made of just the semicolon. The null expression is tolerated
        /// by ToCodeNullSafe in Code and by the null check in AcceptChildren.
        /// </summary>
        public CyCExprStmt(CyCSymbol semi) : this(null, semi) { }

        public CyCExprStmt(CyCExpr expr, CyCSymbol semi)
        {
            m_expr = expr;
            m_semi = semi;
        }

        public override string Code(CyPrintStyle style)
        {
            // The expression text is followed directly by the semicolon text; no separator is
            // inserted here.
            return ToCodeNullSafe(style, m_expr) + m_semi.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitExprStmt(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // This guard is needed because the semicolon-only constructor leaves m_expr null.
            if (m_expr != null)
            {
                m_expr.Accept(visitor);
            }
        }
    }

    // Designator
    // ==========
    // A designator is a completely different structure than an expression, and
    // is used for initialization lists.
    [DebuggerDisplay("{Code()}")]
    public abstract class CyCDesignator : CyCASTNode
    {
        protected CyCDesignator()
        {
        }
    }

    [DebuggerDisplay("{Code()}")]
    public class CyCCommaLineList<T> : CyCCommaList<T> where T : ICyCASTNode
    {
        public override string Separator
        {
            // A comma followed by the platform newline, so this list differs from its base only in
            // putting a line break after each comma.
            get { return "," + Environment.NewLine; }
        }

        public CyCCommaLineList() { }
    }

    // declarator: designator*
    [DebuggerDisplay("{Code()}")]
    public class CyCArrayDesignator : CyCDesignator
    {
        /*
            identifier [ constExpr ] [ constExpr ]
        */

        public CyCSymbol m_openSquare;  // [
        public CyCConstExpr m_constExpr;
        public CyCSymbol m_closeSquare; // ]

        /// <summary>
        /// None of the arguments is checked, yet Code dereferences all three fields and
        /// AcceptChildren dereferences m_constExpr, so each must be non-null.
        /// </summary>
        public CyCArrayDesignator(CyCSymbol openSquare, CyCConstExpr constExpr, CyCSymbol closeSquare)
        {
            m_openSquare = openSquare;
            m_constExpr = constExpr;
            m_closeSquare = closeSquare;
        }

        public override string Code(CyPrintStyle style)
        {
            // For symbols "[" and "]" around a constant expression rendering as "3", the result is
            // "[3]".
            return m_openSquare.Code(style) +
                m_constExpr.Code(style) +
                m_closeSquare.Code(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitArrayDesignator(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the constant expression is visited; the bracket symbols are never handed to the
            // visitor.
            m_constExpr.Accept(visitor);
        }
    }
}
