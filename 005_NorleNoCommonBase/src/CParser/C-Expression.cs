namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Prefix Op - e.g. ++ or --.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public  class CyCUnaryOp : ICyCCode
    {
        /// <summary>
        /// Records whether the symbol comes before or after the operand; Code does not use it, so
        /// the printed text is the same either way.
        /// </summary>
        public CyCUnaryOpFlavor m_flavor;
        public CyCSymbol m_symbol; // symbol that comes before or after the expression

        public CyCUnaryOp (CyCUnaryOpFlavor flavor, CyCSymbol symbol) {
            m_flavor = flavor;
            m_symbol = symbol;
        }
        
        // ICyCCode
        public string Code () {
            // Uses a fresh default style on each call, so DebuggerDisplay output never depends on
            // caller settings.
            return Code (new CyPrintStyle ());
        }
        
        // handle code with style
        public string Code (CyPrintStyle style) {
            // Prints only the operator symbol; the operand is printed by the enclosing expression.
            return m_symbol.Code (style);
        }
        
    } // end of class CyCUnaryOp

    #region CyCPointerToDirectAbstractDeclarator class

    /// <summary>
    /// Direct Abstract Declarator
    /// </summary>
    /// <remarks>
    /// Allows for describing an Abstract Declarator (that is a declarator with 
    /// the identifier elided).
    ///  
    /// The case of interest at the moment is the case where there are parenthesis and 
    /// brackets after a Declarator - in this case the parenthesis and brackets are 
    /// directly following the elided identifier.
    /// </remarks>
    [System.Diagnostics.DebuggerDisplay ("{Code()}")]
    public class CyCPointerToDirectAbstractDeclarator : CyCAbstractDeclarator
    {
        public CyCPointer m_pointer;
        public CyCDirectAbstractDeclarator m_directAbstractDeclarator;

        public CyCPointerToDirectAbstractDeclarator (CyCPointer pointer, CyCDirectAbstractDeclarator directAbstractDeclarator)
        {
            m_pointer = pointer;
            m_directAbstractDeclarator = directAbstractDeclarator;
        }

        public override string Code (CyPrintStyle style)
        {
            // The pointer text comes first, then the parenthesis and bracket suffixes that
            // directly follow the elided identifier.
            return m_pointer.Code (style) + m_directAbstractDeclarator.Code (style);
        }

        /// <summary>
        /// Visits only this node; a visitor that needs the parts calls AcceptChildren.
        /// </summary>
        public override void Accept (CyCVisitor visitor)
        {
            visitor.VisitPointerToDirectAbstractDeclarator (this);
        }
        public override void AcceptChildren (CyCVisitor visitor)
        {
            // Children are visited in source order, pointer before the direct abstract declarator,
            // matching Code.
            m_pointer.Accept (visitor);
            m_directAbstractDeclarator.Accept (visitor);
        }
    } // end of class CyCPointerToDirectAbstractDeclarator

    #endregion

} // end of namespace NorleNo.Common.Base.CParser
