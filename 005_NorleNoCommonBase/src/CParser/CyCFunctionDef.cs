/*
 * Represents a C function definition as declaration specifiers, a declarator, an optional
 * declaration list and a compound-statement body. It can print itself back to source text with a
 * CyPrintStyle, or pass a CyCVisitor over each of its parts in source order.
 */
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCFunctionDef : CyCExternalDecl
    {
        public CyCDeclSpecifiers m_specifiers;
        public CyCDeclarator m_declarator;
        public CyCDeclList m_decls;
        public CyCCompoundStmt m_body;

        /// <summary>
        /// Leaves m_decls null, which Code and AcceptChildren both allow for.
        /// </summary>
        public CyCFunctionDef(CyCDeclSpecifiers specifiers, CyCDeclarator declarator, CyCCompoundStmt body)
            : this(specifiers, declarator, null, body)
        {
        }

        public CyCFunctionDef(CyCDeclSpecifiers specifiers, CyCDeclarator declarator, CyCDeclList decls, CyCCompoundStmt body)
        {
            m_specifiers = specifiers;
            m_declarator = declarator;
            m_decls = decls;
            m_body = body;
        }

        public override string Code(CyPrintStyle style)
        {
            // The specifiers and declarator go on one line, separated by a space and followed by a
            // newline, so the body or the declaration list starts on the next line.
            string result = m_specifiers.Code(style) + " " + m_declarator.Code(style) + string.Format("{0}", System.Environment.NewLine);
            // Only the declaration list is printed one indent level deeper, so the body is printed
            // at the same level as the signature.
            style.IncrIndent();
            result += ToCodeNullSafe(style, m_decls, System.Environment.NewLine);
            style.DecrIndent();
            result += m_body.Code(style);
            return result;
        }

        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitFunctionDef(this);
        }

        public override void AcceptChildren(CyCVisitor visitor)
        {
            m_specifiers.Accept(visitor);
            m_declarator.Accept(visitor);
            // m_decls is the only part checked for null; the specifiers, declarator and body must
            // always be set.
            if (m_decls != null)
            {
                m_decls.Accept(visitor);
            }
            m_body.Accept(visitor);
        }
    }
}
