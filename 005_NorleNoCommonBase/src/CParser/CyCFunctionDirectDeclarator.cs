/*
 * Models the parenthesised suffix of a C function declarator, holding a parameter-type list, an
 * identifier list or neither between the two parenthesis tokens. Each public constructor picks one
 * form and chains to the protected one, leaving the unused list null, so printing and visiting
 * treat both lists as optional.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay( "{Code()}" )]
    public class CyCFunctionDirectDeclarator : CyCDirectDeclarator
    {
        public CyCSymbol m_openParen;
        public CyCParamTypeList m_paramTypes;
        public CyCSymbolList m_identifiers;
        public CyCSymbol m_closeParen;

        public CyCFunctionDirectDeclarator( CyCSymbol openParen, CyCSymbol closeParen )
            : this( openParen, null, null, closeParen )
        {
        }

        public CyCFunctionDirectDeclarator( CyCSymbol openParen, CyCParamTypeList paramList, CyCSymbol closeParen )
            : this( openParen, paramList, null, closeParen )
        {
        }

        public CyCFunctionDirectDeclarator( CyCSymbol openParen, CyCSymbolList identifiers, CyCSymbol closeParen )
            : this( openParen, null, identifiers, closeParen )
        {
        }

        /// <summary>
        /// A derived class can pass both lists here; the public constructors set at most one.
        /// </summary>
        protected CyCFunctionDirectDeclarator( CyCSymbol openParen, CyCParamTypeList paramList, CyCSymbolList identifiers, CyCSymbol closeParen )
        {
            this.m_openParen = openParen;
            this.m_paramTypes = paramList;
            this.m_identifiers = identifiers;
            this.m_closeParen = closeParen;
        }

        public override String Code( CyPrintStyle style )
        {
            // The text is the open parenthesis, whichever list is present, the close parenthesis,
            // then the base class's trailing text; with neither list, only "(" and ")" come before
            // that trailing text.
            return this.m_openParen.Code( style ) + CyCASTNode.ToCodeNullSafe( style, this.m_paramTypes ) + CyCASTNode.ToCodeNullSafe( style, this.m_identifiers ) + this.m_closeParen.Code( style ) + TrailingText( style );
        }

        public override void Accept( CyCVisitor visitor )
        {
            visitor.VisitFunctionDirectDeclarator( this );
        }

        public override void AcceptChildren( CyCVisitor visitor )
        {
            // Only the parameter types are visited; the identifier list is printed but never
            // handed to the visitor.
            if( this.m_paramTypes != null )
            {
                this.m_paramTypes.Accept( visitor );
            }

            // The base class's children are visited after the parameters.
            base.AcceptChildren( visitor );
        }
    }
}
