/*
 * Direct declarators of the C syntax tree, linked into a singly linked chain through m_next. Each
 * node's Code prints its own part and then TrailingText, which prints the next node and so,
 * recursively, the rest of the chain.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public abstract class CyCDirectDeclarator : CyCASTNode
    {
        public CyCDirectDeclarator m_next;

        public string TrailingText(CyPrintStyle style)
        {
            if (m_next != null)
                return m_next.Code(style);
            else
                return "";
        }

        /// <summary>
        /// Walks to the last node and links newTail there, so appending costs one step per node
        /// already in the chain.
        /// </summary>
        public void Append(CyCDirectDeclarator newTail)
        {
            CyCDirectDeclarator decl = this;
            while (decl.m_next != null)
            {
                decl = decl.m_next;
            }

            decl.m_next = newTail;
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Visits only the next node. Whether the rest of the chain is reached depends on how
            // the visitor handles that node.
            if (m_next != null)
            {
                m_next.Accept(visitor);
            }
        }
    };


    [DebuggerDisplay("{Code()}")]
    public class CyCIdentifierDirectDeclarator : CyCDirectDeclarator
    {
        public CyCIdentifierDirectDeclarator(CyCSymbol identifier)
        {
            m_identifier = identifier;
        }

        public CyCSymbol m_identifier;

        public override string Code(CyPrintStyle style)
        {
            return m_identifier.Code(style) + TrailingText(style);
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitIdentifierDirectDeclarator(this);
        }
    };
}
