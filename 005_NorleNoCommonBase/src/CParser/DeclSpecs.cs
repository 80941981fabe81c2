using System;
using System.Text;

namespace NorleNo.Common.Base.CParser
{
    ///<summary>
    /// <BNF>
    /// Parent class for all declaration specifiers and qualifiers.
    /// DeclSpecQual -> TypeSpecQual | FuncSpecQual
    /// DeclSpecQuals -> DeclSpecQual DeclSpecQuals | DeclSpecQual 
    /// TypeQuals -> TypeSpecQual TypeQuals | TypeSpecQual
    /// DeclSpecs-> DeclSpec DeclSpecs | DeclSpec 
    /// DeclSpec -> CSStorageSpec | TypeSpecQual
    /// AnyQualList -> TypeSpecQual AnyQualList | TypeSpecQual
    /// </BNF>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCDeclSpecifiers : CyCASTNode
    {
        /// <summary>
        /// The next spec/qualifier associated with this object, or null
        /// if this is the last one.
        /// </summary>
        public CyCDeclSpecifiers m_next;

        /// <summary>
        ///     Print out the remainder of this list of Declaration Specifiers.
        ///     Since all sub-classes have the opportunity to print out their own
        ///     code, some of them will need to call this at the end of their
        ///     Code() method so we can carry on string together all in one big String.
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        protected string TrailingText(CyPrintStyle style)
        {
            // Each specifier prints itself and then the rest of the chain, so "const unsigned int"
            // comes from three linked nodes joined by single spaces. The last node adds nothing.
            if (m_next != null)
            {
                return " " + m_next.Code(style);
            }
            else
            {
                return "";
            }
        }

        ///<summary>
        /// Chain a new tail. The constructed AST is d.s's of which we have to walk
        /// to the tail to append to. This function does that for us.
        /// </summary>
        public void Append(CyCDeclSpecifiers newTail)
        {
            // Walks to the current tail every time, so building a chain of n specifiers one call
            // at a time costs O(n squared). Appending a chain that already has nodes keeps all of
            // them after the old tail.
            CyCDeclSpecifiers curTail = this;
            while (curTail.m_next != null)
            {
                curTail = curTail.m_next;
            }
            curTail.m_next = newTail;
        }

        /// <inherit />
        public override void AcceptChildren(CyCVisitor visitor)
        {
            // Visits only the next node; each node passes the visit on through its own
            // AcceptChildren, so a visitor that does not call AcceptChildren stops the walk along
            // the chain.
            if (m_next != null)
            {
                m_next.Accept(visitor);
            }
        }
    }

    ///<summary>
    /// <BNF>
    ///  TypeQual -> const | restrict | volatile
    ///  TypeSpec -> void | char | short | int | long | float | double |
    ///              signed | unsigned | Bool | _Complex | StructOrUnionSpecifier |
    ///              EnumSpecifier | TypeDefName
    /// </BNF>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCTypeSpecQual : CyCDeclSpecifiers
    {
        /// <summary>
        /// This constant is an arbitrary value used to differentiate the
        /// general lexing type codes to richer type codes used by the
        /// PrintVisitor.  Because C++.NET does not have weak typedefs
        /// this will do as a simple solution to allow the PrintVisitor to
        /// have a code storage object.
        /// </summary>
        public const Int32 SPECIFIER_BASE = 100;

        /// <summary>
        /// See discussion of SPECIFIER_BASE for the reasoning behind this.
        /// </summary>
        public const Int32 QUALIFIER_BASE = 200;
    }

    /// <BNF>
    /// TypeSpec -> void | char | short | int | long | float | double |
    /// signed | unsigned | Bool | _Complex | StructOrUnionSpecifier |
    /// EnumSpecifier | TypeDefName
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public abstract class CyCTypeSpecifier : CyCTypeSpecQual
    {
    }

    /// <summary>
    ///     Represents a struct or union definition. May repersent either a union
    ///     or struct, depending on which keyword is used. Could be either a new type
    ///     entirely, or could just be a declaration of an already defined struct.
    ///     Example struct definition:
    ///     struct typeName { int x; int y; };
    /// 
    ///     Example struct declaration:
    ///     struct typeName instance;
    /// 
    ///     <BNF> 
    ///     StructOrUnionSpecifier -> StructOrUnion TypeName { StructDeclList } |
    ///            StructOrUnion TypeName
    ///     </BNF>
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCStructUnionSpecifier : CyCTypeSpecifier
    {
        /// <summary>
        ///     Terminal:
        ///     <PT Name="struct || union">
        /// </summary>
        public CyCSymbol m_structOrUnionKwd;

        /// <summary>
        ///     Terminal:
        ///     <PT Name="identifier">
        /// 
        ///     null above is used when this stmt is a simple declaration. Non-null
        ///     is used in a a full definition.
        /// </summary>
        public CyCSymbol m_name;

        /// <summary>
        ///     Terminal:
        ///     <PT Name="{">
        /// 
        ///     null above is used when this stmt is a simple declaration. Non-null
        ///     is used in a a full definition.
        /// </summary>
        public CyCSymbol m_openBrace;

        /// <summary>
        ///     Non-terminal:
        ///     <PT Name="StructDeclList">
        /// 
        ///     null above is used when this stmt is a simple declaration. Non-null
        ///     is used in a a full definition.
        /// </summary>
        public CyCStructDeclList m_decls;

        /// <summary>
        ///     Terminal:
        ///     <PT Name="}">
        /// </summary>
        public CyCSymbol m_closeBrace;

        ///<summary>
        /// Initializing constructor
        /// </summary>
        /// <param name="structOrUnionKwd"> type of struct (struct or union)</param>
        /// <param name="name"> type name</param>
        public CyCStructUnionSpecifier(CyCSymbol structOrUnionKwd,
            CyCSymbol name)
            : this(structOrUnionKwd, name, null, null, null)
        {
        }

        ///<summary>
        /// Initializing constructor
        /// </summary>
        /// <param name="structOrUnionKwd"> type of struct (struct or union)</param>
        /// <param name="openBrace">{ or null</param>
        /// <param name="closeBrace">} or null</param>
        public CyCStructUnionSpecifier(CyCSymbol structOrUnionKwd,
            CyCSymbol openBrace, CyCStructDeclList decls,
            CyCSymbol closeBrace)
            : this(structOrUnionKwd, null, openBrace, decls, closeBrace)
        {
        }

        ///<summary>
        /// Initializing constructor
        /// </summary>
        /// <param name="structOrUnionKwd"> type of struct (struct or union)</param>
        /// <param name="name"> type name</param>
        /// <param name="openBrace">{ or null</param>
        /// <param name="closeBrace">} or null</param>
        public CyCStructUnionSpecifier(CyCSymbol structOrUnionKwd,
            CyCSymbol name, CyCSymbol openBrace,
            CyCStructDeclList decls, CyCSymbol closeBrace)
        {
            m_structOrUnionKwd = structOrUnionKwd;
            m_name = name;
            m_openBrace = openBrace;
            m_decls = decls;
            m_closeBrace = closeBrace;
        }

        /// <inherit/>
        public override String Code(CyPrintStyle style)
        {
            StringBuilder buff = new StringBuilder();

            buff.Append(m_structOrUnionKwd.Code(style));
            // A null name gives no leading space, so an anonymous definition prints as "struct"
            // followed by the brace line.
            buff.Append(ToCodeNullSafe(style, " ", m_name));

            // The brace goes on its own line and the member lines are indented one level deeper
            // than the keyword.
            if (m_openBrace != null)
            {
                buff.Append(Environment.NewLine);
                buff.Append(m_openBrace.Code(style));
                style.IncrIndent();
            }

            // The line break in front makes ToCodeNullSafe add the raised indent before the first
            // member; later members get it from the line list separator.
            buff.Append(ToCodeNullSafe(style, Environment.NewLine,
                m_decls));

            // The indent is lowered before the closing brace, so the brace lines up with the
            // opening one. This assumes both braces are present or both absent; one without the
            // other leaves the indent level changed.
            if (m_closeBrace != null)
            {
                style.DecrIndent();
                buff.Append(Environment.NewLine);
                buff.Append(m_closeBrace.Code(style));
            }

            // Specifiers that follow, for example a trailing "volatile", are printed after the
            // closing brace or the name.
            return buff.ToString() + TrailingText(style);
        }

        /// <inherit/>
        public override void Accept(CyCVisitor visitor)
        {
            visitor.VisitStructUnionSpecifier(this);
        }

        /// <inherit/>
        public override void AcceptChildren(CyCVisitor visitor)
        {
            // A plain declaration with no member list visits only the rest of the specifier chain.
            if (m_decls != null)
            {
                m_decls.Accept(visitor);
            }
            base.AcceptChildren(visitor);
        }
    }

    /// <BNF>
    /// StructDeclList -> StructDecl:, StructDeclList | StructDecl
    /// </BNF>
    [System.Diagnostics.DebuggerDisplay("{Code()}")]
    public class CyCStructDeclList : CyCLineList<CyCStructDecl>
    {
        /// <inherit/>
        public CyCStructDeclList()
        {
        }
    }
}
