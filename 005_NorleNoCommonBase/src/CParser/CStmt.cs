/*
 * Syntax-tree nodes for C selection statements: an abstract base and the if statement. The if
 * statement keeps its keyword, parenthesis and else tokens along with the condition and branches,
 * prints itself back as C text, and passes visitors to itself and its children.
 */
namespace NorleNo.Common.Base.CParser
{
    //(15) labeled-statement: id : statement
    //(16) case-stmt: case constant-expression : statement
    //(17) default-stmt: default : statement
    //(18) expression-stmt-opt: expression_opt ;
    //(19) selection-stmt: 
    //(20) iteration-stmt: 
    //(21) jump-stmt: 

    //
    // default-stmt:
    //    default : statement
    //
    //-------------------------------------------------------------------------

    //
    // iteration-stmt:
    //    while ( expression ) statement
    //    do statement while ( expression ) ;
    //    for ( expression-qo ; expression-qo ; expression-qo ) statement
    //    expression-qo : is of form "expression_opt"
    //
    //-------------------------------------------------------------------------
    //
    // jump-stmt:
    //   goto identifier ;
    //   continue ;
    //   break ;
    //   return expression-qo ;
    //-------------------------------------------------------------------------

    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCSelectStmt : CyCStmt
    {
        protected CyCSelectStmt(  )
        {
        }                                                    
    }

    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCIfStmt : CyCSelectStmt
    {
        /// <summary>
        /// Builds an if with no else. The else token and the false branch are both stored as null,
        /// so Code prints no else part and AcceptChildren skips the false branch.
        /// </summary>
        public CyCIfStmt( CyCSymbol ifKwd, CyCSymbol openParen, CyCExpr expr,
                    CyCSymbol closeParen, CyCStmt trueStmt )
            : this( ifKwd, openParen, expr, closeParen, trueStmt, null, null )
        {
        }

        public CyCIfStmt( CyCSymbol ifKwd, CyCSymbol openParen, CyCExpr expr,
                    CyCSymbol closeParen, CyCStmt trueStmt, 
                    CyCSymbol elseKwd, CyCStmt falseStmt )
        {
            m_if = ifKwd;
            m_openParen = openParen;
            m_expr = expr;
            m_closeParen = closeParen;
            m_trueStmt = trueStmt;
            m_else = elseKwd;
            m_falseStmt = falseStmt;
        }

        public override string Code( CyPrintStyle style )
        {
            // The if keyword and the parentheses are written as literal text, not from the stored
            // tokens. PrepForNextStatement decides how the true branch is placed after the closing
            // parenthesis.
            string code = "if (" + m_expr.Code(style) + ")" + PrepForNextStatement(style, m_trueStmt);

            // The else part is printed only when the else token is present. It starts on a new
            // line at the style's current indentation.
            if ( m_else != null )
            {
                code += System.Environment.NewLine + style.IndentText + m_else.Code(style);
                // A nested if is joined with a single space, so an else-if chain prints as "else
                // if (...)" instead of being placed like an ordinary branch.
                if (m_falseStmt is CyCIfStmt) {
                    code += " " + m_falseStmt.Code(style);
                } else {
                    code += PrepForNextStatement(style, m_falseStmt);
                }
            }
            return code;
        }

        public override void Accept( CyCVisitor visitor )
        {
            visitor.VisitIfStmt(this);
        }

        /// <summary>
        /// The visiting order is fixed: the condition, then the true branch, then the false branch
        /// only when it is not null.
        /// </summary>
        public override void AcceptChildren( CyCVisitor visitor )
        {
            m_expr.Accept( visitor );
            m_trueStmt.Accept( visitor );

            if( m_falseStmt != null )
            {
                m_falseStmt.Accept( visitor );
            }
        }

        /// <summary>
        /// m_else and m_falseStmt are null for an if without else. The keyword and parenthesis
        /// tokens are kept here but Code does not print them.
        /// </summary>
        public CyCSymbol m_if;
        public CyCSymbol m_openParen;
        public CyCExpr m_expr;
        public CyCSymbol m_closeParen;
        public CyCStmt m_trueStmt;
        public CyCSymbol m_else;
        public CyCStmt m_falseStmt;
    }
}
