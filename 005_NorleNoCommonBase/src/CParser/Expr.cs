namespace NorleNo.Common.Base.CParser
{
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCExpr : CyCASTNode
    {
    }

    /// <BNF>
    /// AssignmentExpr:
    ///  [1] ConditionalExpr
    ///  [2] UnaryExpr ,
    ///      AssignmentOperator
    ///      AssignmentExpr
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCAssignExpr : CyCExpr
    {
    }

    /// <BNF>
    /// ConditionalExpr:
    /// [1] ExprOperand
    /// [2] ExprOperand ?
    ///     ExpressionOptional:
    ///     [a] Expression
    ///     [b] empty
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCCondExpr : CyCAssignExpr
    {
    }

    /// <BNF>
    /// ExprOperand:
    /// [1] CastExpr
    /// [2] ExprOperand BinaryOperator ExprOperand
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCBinaryExpr : CyCCondExpr
    {
    }

    /// <BNF>
    /// CastExpr:
    /// [1] UnaryExpr
    /// [2] (
    ///     TypeName
    ///     ) CastExpr
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCCastExpr : CyCBinaryExpr
    {
    }

    /// <BNF>
    /// UnaryExpr:
    ///   [1] PostfixExpr
    ///   [2] ExpressionOperator
    ///   [3] UnaryExpr
    ///   [4] CSMacro
    ///   [5] OperatorTypeName
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCUnaryExpr : CyCCastExpr
    {
    }

    /// <summary>
    ///     <BNF>
    ///     PrefixOperator (type_name)
    ///     </BNF>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCSizeofTypeExpr : CyCUnaryExpr
    {
        /// <summary>
        ///     Terminal:
        ///     <PT Name="sizeof">
        /// </summary>
        public CyCSymbol m_sizeof;

        /// <summary>
        ///     Terminal:
        ///     <PT Name="(">
        /// </summary>
        public CyCSymbol m_openParen;

        /// <summary>
        ///     Non-terminal:
        ///     <PT Name="TypeName">
        /// </summary>
        public CyCTypeName m_typeName;

        /// <summary>
        ///     Terminal:
        ///     <PT Name=")">
        /// </summary>
        public CyCSymbol m_closeParen;

        /// <param name="sizeofKwd">"sizeof" keyword token</param>
        /// <param name="openParen">'(' token</param>
        /// <param name="closeParen">')' token</param>
        public CyCSizeofTypeExpr(CyCSymbol sizeofKwd, CyCSymbol openParen,
            CyCTypeName typeName, CyCSymbol closeParen)
        {
            m_sizeof = sizeofKwd;
            m_openParen = openParen;
            m_typeName = typeName;
            m_closeParen = closeParen;
        }

        /// <inherit/>
        public override string Code(CyPrintStyle style)
        {
            // The keyword and parens are written as fixed text rather than from their stored
            // symbols, so the output is always "sizeof(" with no space, whatever the source held.
            return "sizeof(" + m_typeName.Code(style) + ")";
        }

        /// <inherit/>
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitSizeofTypeExpr(this);
        }

        /// <inherit/>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Only the type name is visited; the keyword and paren symbols are not passed to the
            // visitor.
            m_typeName.Accept(visitor);
        }
    }

    /// <summary>
    ///     Used for all jump statements which pass control from current method
    ///     to somewhere else. This includes loops, selection statements, and the
    ///     jump statements themselves.
    /// </summary>
    /// 
    /// <BNF>
    /// JumpStatement ->
    /// [1] IterationStatement
    /// [2] SelectionStatement
    /// [3] goto Identifier ;
    /// [4] continue ;
    /// [5] break ;
    /// [6] return Expression ;
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCJumpStmt : CyCStmt
    {
    }

    /// <summary>
    /// <BNF>
    ///     goto_stmt :
    ///     <PT Input="goto">
    ///     <PT Input="ID">
    ///     <PT Input=";">
    /// </BNF>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCGotoStmt : CyCJumpStmt
    {
        public CyCSymbol m_goto;
        public CyCSymbol m_label;
        public CyCSymbol m_semi;

        public CyCGotoStmt(CyCSymbol gotoKwd, CyCSymbol label,
            CyCSymbol semi)
        {
            m_goto = gotoKwd;
            m_label = label;
            m_semi = semi;
        }

        /// <inherit/>
        public override string Code(CyPrintStyle style)
        {
            // The keyword and label are separated by one space, and the semicolon follows the
            // label with none, giving "goto label;".
            return m_goto.Code(style) + " " + m_label.Code(style) + m_semi.Code(style);
        }

        /// <inherit/>
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitGotoStmt(this);
        }

        /// <inherit/>
        public override void AcceptChildren(CyCVisitor visitor)
        {
        }
    }

    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCPostfixExpr : CyCUnaryExpr
    {
    }

    /// <summary>
    /// <BNF>
    ///     Expression: <NT Name="PostfixExpression">
    ///     PostfixExpression:
    ///     [1]<NT Ref="PrimaryExpression">
    ///     [2]<NT Ref="PostfixExpression"> (
    ///     <NT Ref="ExpressionList"> )
    /// </BNF>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCFunctionCallExpr : CyCPostfixExpr
    {
        /// <summary>
        ///     Non-terminal:
        ///     <PT Name="PostfixExpression">
        /// </summary>
        public CyCPostfixExpr m_function;

        /// <summary>
        ///     Terminal:
        ///     <PT Name="(">
        /// </summary>
        public CyCSymbol m_openParen;

        /// <summary>
        ///     Non-terminal:
        ///     <PT Name="ExpressionList">
        /// </summary>
        public CyCAssignExprList m_args;

        /// <summary>
        ///     Terminal:
        ///     <PT Name=")">
        /// </summary>
        public CyCSymbol m_closeParen;

        /// <param name="function">postfix name of a function to be called</param>
        /// <param name="openParen">Terminal "(" </param>
        /// <param name="closeParen"> Terminal ")" </param>
        public CyCFunctionCallExpr(CyCPostfixExpr function, CyCSymbol openParen,
            CyCSymbol closeParen)
            : this(function, openParen, null, closeParen)
        {
        }

        /// <param name="function">postfix name of a function to be called</param>
        /// <param name="openParen">Terminal "(" </param>
        /// <param name="args">function arguments</param>
        /// <param name="closeParen"> Terminal ")" </param>
        public CyCFunctionCallExpr(CyCPostfixExpr function, CyCSymbol openParen,
            CyCAssignExprList args, CyCSymbol closeParen)
        {
            m_function = function;
            m_openParen = openParen;
            m_args = args;
            m_closeParen = closeParen;
        }

        public override string Code(CyPrintStyle style)
        {
            // A call with no arguments stores null in place of an empty list and prints as "f()";
            // the arguments themselves are joined with ", " by the comma list.
            return m_function.Code(style) +
                   m_openParen.Code(style) +
                   (m_args != null ? m_args.Code(style) : "") +
                   m_closeParen.Code(style);
        }

        /// <inherit />
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitFunctionCallExpr(this);
        }

        /// <inherit />
        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_function.Accept(visitor);
            // The argument list may be null for a call with no arguments, so it is visited only
            // when present.
            if (m_args != null)
            {
                m_args.Accept(visitor);
            }
        }
    }

    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCExternalDeclList : CyCLineList<CyCExternalDecl>
    {
    }

    /// <summary>
    ///     Represents a C break statement. This is a simple statement that has no
    ///     children. Prints out the word "break" plus a semi colon.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCBreakStmt : CyCJumpStmt
    {
        /// <summary>
        ///     Terminal:
        ///     <PT Name="break">
        /// </summary>
        public CyCSymbol m_break;

        /// <summary>
        ///     Terminal:
        ///     <PT Name=";">
        /// </summary>
        public CyCSymbol m_semi;

        /// <param name="breakKwd"> "break" keyword token</param>
        /// <param name="semi"> ';' token</param>
        public CyCBreakStmt(CyCSymbol breakKwd, CyCSymbol semi)
        {
            m_break = breakKwd;
            m_semi = semi;
        }

        /// <inherit/>
        public override string Code(CyPrintStyle style)
        {
            // The text is fixed, so the stored keyword and semicolon symbols never affect the
            // output.
            return "break;";
        }

        /// <inherit/>
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitBreakStmt(this);
        }

        /// <inherit/>
        public override void AcceptChildren(CyCVisitor visitor)
        {
        }
    }

    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCAssignExprList : CyCCommaList<CyCAssignExpr>
    {
    }
}
