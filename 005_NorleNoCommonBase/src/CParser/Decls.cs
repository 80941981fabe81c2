using System.Diagnostics;
using NorleNo.Common.Base.CParser;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCParamDeclList : CyCCommaList<CyCParamDecl>
    {
    }

    [DebuggerDisplay("{Code()}")]
    public abstract class CyCAbstractDeclarator : CyCASTNode
    {
        protected CyCAbstractDeclarator()
        {
        }
    }

    /*
     * direct-abstract-declarator:
     *     '(' abstract-declarator ')'
     *     direct-abstract-declarator opt '[' assignment-expression opt ']'
     *     direct-abstract-declarator opt '[' '*' ']'
     *     direct-abstract-declarator opt '(' parameter-type-list opt ')'
     */
    [DebuggerDisplay("{Code()}")]
    public abstract class CyCDirectAbstractDeclarator : CyCAbstractDeclarator
    {
        /*! Represents the following part of the syntax:
         *     direct-abstract-declarator opt '[' assignment-expression opt ']'
         *     direct-abstract-declarator opt '[' '*' ']'
         *     direct-abstract-declarator opt '(' parameter-type-list opt ')'
         *     direct-abstract-declarator opt
         *
         * This is the next level of the declarator outside the parens
         */
        public CyCDirectAbstractDeclarator m_next;

        protected CyCDirectAbstractDeclarator()
        {
            // A null m_next marks this node as the outermost level of the declarator chain.
            m_next = null;
        }
        public string TrailingText(CyPrintStyle style)
        {
            // Gives an empty string at the end of the chain, so each level adds a leading space
            // only when a further level follows.
            return m_next != null ?
                " " + m_next.Code(style) : "";
        }
        // Appends the correct type of new node to an existing declarator
        public void Append(CyCDirectAbstractDeclarator newTail)
        {
            // Walks to the last node of the chain, so the new tail always lands after every
            // existing level; a null newTail leaves the chain unchanged.
            CyCDirectAbstractDeclarator t = this;
            while (t.m_next != null) t = t.m_next;
            // Overwrites nothing, because the loop only stops at the node whose m_next is null.
            t.m_next = newTail;
            return;
        }
    }
    /*
     * designator-list:
     *     designator designator-list opt
     */
    [DebuggerDisplay("{Code()}")]
    public class CyCDesignatorList : CyCWhitespaceList<CyCDesignator>
    {
    }

    /*
     * This corresponds to the following portion of the syntax:
     *     declaration:
     *         declaration-specifiers init-declarator-list(opt) ;
     */
    [DebuggerDisplay("{Code()}")]
    public class CyCDeclList : CyCLineList<CyCDecl>
    {
    }

    /*
     * external-declaration:
     *    declaration
     *    function-definition
     */
    [DebuggerDisplay("{Code()}")]
    public abstract class CyCExternalDecl : CyCBlockItem
    {
        protected CyCExternalDecl()
        {
        }
    }


    /*
     * postfix-expression:
     *     ...
     *     '(' type-name ')' '{' initializer-list ','(opt) '}'
     *     '(' constant-expression ')' '{' initializer-list ','(opt) '}'
     * 
     */
    [DebuggerDisplay("{Code()}")]
    public abstract class CyCCastedInitListExpr : CyCPostfixExpr
    {
        protected CyCCastedInitListExpr()
        {
        }
    }

    // This corresponds to the first synax for a casted init list:
    //     '(' type-name ')' '{' initializer-list ','(opt) '}'
    //
    // It is a multi-dimensional array or structure
    [DebuggerDisplay("{Code()}")]
    public class CyCCastedInitListWithTypeExpr : CyCCastedInitListExpr
    {
        public CyCSymbol m_openParen;
        public CyCTypeName m_typeName;
        public CyCSymbol m_closeParen;
        public CyCSymbol m_openBrace;
        public CyCInitializerList m_initList;
        public CyCSymbol m_comma;
        public CyCSymbol m_closeBrace;

        /// <summary>
        /// Used when the source has no trailing comma before the closing brace; m_comma is set to
        /// null.
        /// </summary>
        public CyCCastedInitListWithTypeExpr(CyCSymbol openParen, CyCTypeName typeName,
                                             CyCSymbol closeParen, CyCSymbol openBrace,
                                             CyCInitializerList initList, CyCSymbol closeBrace) :
            this(openParen, typeName, closeParen, openBrace, initList, null, closeBrace)
        {
        }

        /// <summary>
        /// Every argument except comma must be non-null, because Code and AcceptChildren
        /// dereference them without checks.
        /// </summary>
        public CyCCastedInitListWithTypeExpr(CyCSymbol openParen, CyCTypeName typeName,
                                             CyCSymbol closeParen, CyCSymbol openBrace,
                                             CyCInitializerList initList,
                                             CyCSymbol comma, CyCSymbol closeBrace)
        {
            m_openParen = openParen;
            m_typeName = typeName;
            m_closeParen = closeParen;
            m_openBrace = openBrace;
            m_initList = initList;
            m_comma = comma;
            m_closeBrace = closeBrace;
        }
        public override string Code(CyPrintStyle style)
        {
            // Only the trailing comma's presence is kept: a literal "," is printed rather than
            // m_comma's own text. Spacing is fixed, so "(T){a, b,}" prints as "(T) { a, b, }".
            return m_openParen.Code(style) + m_typeName.Code(style) +
                   m_closeParen.Code(style) + " " + m_openBrace.Code(style) +
                   " " + m_initList.Code(style) +
                   (m_comma != null ? "," : "") + " " +
                   m_closeBrace.Code(style);
        }
        public override void Accept(CyCVisitor visitor)
        {
            // Both casted init list forms share one visitor entry point, so the visitor has to
            // tell them apart by type.
            visitor.VisitCastedInitListExpr(this);
        }
        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the type name and initializer list are visited; the paren, brace and comma
            // symbols are punctuation with no child nodes to walk.
            m_typeName.Accept(visitor);
            m_initList.Accept(visitor);
        }
    }
}
