/*
 * Represents a C cast expression such as (int)x as a syntax-tree node that keeps both parenthesis
 * tokens, the type name and the operand. Code rebuilds the source text by concatenating their
 * outputs in order. The visitor is dispatched to VisitCastExpr.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay( "{Code()}" )]
    public class CyCCastWithOpExpr : CyCCastExpr
    {
        public CyCSymbol m_openParen;
        public CyCTypeName m_typeName;
        public CyCSymbol m_closeParen;
        /// <summary>
        /// The operand is itself a cast expression, so (long)(int)x nests one node per cast, and
        /// printing or visiting recurses through the chain.
        /// </summary>
        public CyCCastExpr m_toBeCasted;

        public CyCCastWithOpExpr( CyCSymbol openParen, CyCTypeName typeName, CyCSymbol closeParen, CyCCastExpr toBeCasted )
        {
            this.m_openParen = openParen;
            this.m_typeName = typeName;
            this.m_closeParen = closeParen;
            this.m_toBeCasted = toBeCasted;
        }

        public override String Code( CyPrintStyle style )
        {
            return this.m_openParen.Code( style ) + this.m_typeName.Code( style ) + this.m_closeParen.Code( style ) + this.m_toBeCasted.Code( style );
        }

        public override void Accept( CyCVisitor visitor )
        {
            visitor.VisitCastExpr( this );
        }

        public override void AcceptChildren( CyCVisitor visitor )
        {
            // The parenthesis symbols are not visited; only the type name and then the operand
            // are.
            this.m_typeName.Accept( visitor );
            this.m_toBeCasted.Accept( visitor );
        }
    }
}
