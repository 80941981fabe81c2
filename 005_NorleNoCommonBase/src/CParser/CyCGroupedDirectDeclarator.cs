/*
 * Models a C declarator wrapped in parentheses, such as (*p), as a direct declarator node. Code
 * prints the open parenthesis, the inner declarator, the close parenthesis and the base class's
 * trailing text, and the visitor is dispatched to VisitGroupedDirectDeclarator.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay( "{Code()}" )]
    public class CyCGroupedDirectDeclarator : CyCDirectDeclarator
    {
        public CyCSymbol m_openParen;
        public CyCDeclarator m_declarator;
        public CyCSymbol m_closeParen;

        public CyCGroupedDirectDeclarator( CyCSymbol openParen, CyCDeclarator declarator, CyCSymbol closeParen )
        {
            this.m_openParen = openParen;
            this.m_declarator = declarator;
            this.m_closeParen = closeParen;
        }

        public override String Code( CyPrintStyle style )
        {
            return this.m_openParen.Code( style ) + this.m_declarator.Code( style ) + this.m_closeParen.Code( style ) + TrailingText( style );
        }

        public override void Accept( CyCVisitor visitor )
        {
            visitor.VisitGroupedDirectDeclarator( this );
        }

        public override void AcceptChildren( CyCVisitor visitor )
        {
            // The inner declarator is visited first, then whatever the base class visits.
            this.m_declarator.Accept( visitor );
            base.AcceptChildren( visitor );
        }
    }
}
