/*
 * Holds component definitions and component instances for a design. A CyCompDef registers itself
 * with CyCompDefMgr when it is constructed, and the manager indexes it both by name and by
 * insertion order. CyCompMgr indexes components by instance name and groups them by definition
 * name so it can count them. On each insert it applies matching control-file attributes to the
 * component's property set. CyCompEqn is a component bound to the "EqnComp" definition that keeps
 * its equation tied to the x port.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A named component interface made of an ordered list of port definitions. Definitions sort by
    /// name.
    /// </summary>
    [Guid("60635CA3-11D9-4567-B85D-6FF6EF17987E")]
    [DebuggerDisplay("Name={Name}")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyCompDef
        : IComparable<CyCompDef>
        , IComparable<string>
    {
        string m_name;
        CyVector<CyPortDef> m_portDefs;
        bool m_isGenerated;

        /// <summary>
        /// The name is set before self-registration because the manager orders its tree by name.
        /// Registration happens before any derived constructor adds ports, so the manager can hold
        /// a definition that has no ports yet.
        /// </summary>
        public
        CyCompDef(
            DralaLix design,
            string name,
            bool isGenerated
        )
        {
            this.m_isGenerated = isGenerated;
            this.m_name = name;
            this.m_portDefs = new CyVector<CyPortDef>();
            design.CompDefMgr.pvt_Insert(this);
        }

        protected
        CyCompDef(
            DralaLix design,
            string name
        )
            : this(design, name, false)
        {
        }

        /// <summary>
        /// Used by the archiver. It leaves the fields unset and does not register with a manager.
        /// </summary>
        protected
        CyCompDef(
            CyArchiver ar
        )
        {
        }

        public string
        Name
        {
            get
            {
                return this.m_name;
            }
        }

        /// <summary>
        /// Defaults to no width name and a fixed width of 0.
        /// </summary>
        public CyPortDef
        AddPortDef(
            string name,
            CyDirection dir,
            CySignalType sigType
        )
        {
            return this.AddPortDef(name, dir, null, 0, sigType);
        }

        public CyPortDef
        AddPortDef(
            string name,
            CyDirection dir,
            string widthName,
            CySignalType sigType
        )
        {
            return this.AddPortDef(name, dir, widthName, 0, sigType);
        }

        /// <summary>
        /// Every port definition receives this definition's IsGenerated flag. Ports keep the order
        /// in which they were added.
        /// </summary>
        public CyPortDef
        AddPortDef(
            string name,
            CyDirection dir,
            string widthName,
            int fixedWidth,
            CySignalType sigType
        )
        {
            CyPortDef pdef = new CyPortDef(
                name, dir, widthName, fixedWidth, this.IsGenerated, sigType
            );
            this.m_portDefs.Add(pdef);
            return pdef;
        }

        /// <summary>
        /// Linear scan with ordinal string equality. The first port with that name is returned, or
        /// null if none matches.
        /// </summary>
        public CyPortDef
        GetPortDef(
            string widePort
        )
        {
            foreach (CyPortDef pdef in this.PortDefs)
            {
                if (pdef.Name == widePort)
                {
                    return pdef;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search, using the string form of the CyName.
        /// </summary>
        public CyPortDef
        GetPortDef(
            CyName widePort
        )
        {
            foreach (CyPortDef pdef in this.PortDefs)
            {
                if (pdef.Name == (string)widePort)
                {
                    return pdef;
                }
            }
            return null;
        }

        public CyVector<CyPortDef>
        PortDefs
        {
            get
            {
                return m_portDefs;
            }
        }

        /// <summary>
        /// The separator is written before every port except the first, so the last port is
        /// followed by "\n" and ");" instead of ";".
        /// </summary>
        public
        void Print(
            TextWriter tw,
            CyPrintStyle style
        )
        {
            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine("ENTITY " + Name);

            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine("PORT (");
            string sep = "";
            style.IncrIndent();
            foreach (CyPortDef pdef in PortDefs)
            {
                tw.Write(sep);
                pdef.Print(tw, style);
                sep = ";\n";
            }
            style.DecrIndent();
            tw.Write("\n");

            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine(");");

            CyPrintStyle.PrintIndent(tw, style);
            tw.WriteLine("END " + Name + ";");
        }

        public bool
        IsGenerated
        {
            get
            {
                return this.m_isGenerated;
            }
        }

        public override string
        ToString()
        {
            return Name;
        }

        /// <summary>
        /// A null other sorts before any definition. Otherwise the names are compared with the
        /// culture-sensitive string CompareTo.
        /// </summary>
        public int
        CompareTo(
            CyCompDef other
        )
        {
            if (object.ReferenceEquals(other, null))
            {
                return 1;
            }
            return Name.CompareTo(other.Name);
        }

        /// <summary>
        /// Lets a definition be ordered against a bare name, which matches the tree's string key
        /// type.
        /// </summary>
        public int
        CompareTo(
            string other
        )
        {
            return Name.CompareTo(other);
        }

    }

    /// <summary>
    /// A component built on the "EqnComp" definition that carries one equation.
    /// </summary>
    [CySerializable( Version = 1 )]
    [Guid("CCBCAFA9-5576-43f6-B13E-5459BEBF52E5")]
    [CyTypeMapper]
    public class CyCompEqn : CyComp
    {

        CyEqn m_eqn;

        protected CyCompEqn(CyArchiver ar) : base( ar ) {}

        /// <summary>
        /// That definition must already be registered. Locate returns null otherwise.
        /// </summary>
        public
        CyCompEqn(DralaLix design, CyName name)
            : base( design, design.CompDefMgr.Locate( "EqnComp" ), name)
        {
        }

        public override void AssertValid()
        {
        }

        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            base.Print(dst, style);
            style.IncrIndent();
            Eqn.Print(dst, style);
            style.DecrIndent();
        }

        /// <summary>
        /// Assigning the current equation to itself runs the setter again, which re-applies SetEqn
        /// to the x port.
        /// </summary>
        public override void CleanUpEqnsPorts()
        {
            Eqn = Eqn;
        }

        public CyEqn Eqn
        {
            get
            {
                return m_eqn;
            }

            // SetEqn is applied to the definition's x port before the field is updated.
            set
            {
                this.SetEqn( value, this.MyCompDef.x );
                m_eqn = value;
            }
        }

        /// <summary>
        /// The cast holds only because the constructor always binds the "EqnComp" definition.
        /// </summary>
        public CyCompDefEqn MyCompDef
        {
            get
            {
                return (CyCompDefEqn)CompDef;
            }
        }
    }

    /// <summary>
    /// A registry of component definitions. The tree gives name lookup and name-ordered
    /// enumeration, and the array keeps insertion order for lookup by id.
    /// </summary>
    [Guid("762785B1-D103-4701-BAE6-D5484BF754DC")]
    [CySerializable(Version=1)]
    [CyTypeMapper]
    public class CyCompDefMgr
        : IEnumerable<CyCompDef>
    {

        internal
        const string IMPLICIT_WIDTH_NAME = "CY__ImplicitWidth__";

        readonly CyName m_implicitWidth;
        readonly CyRBTree<CyCompDef, string> m_tree;
        readonly CyVector<CyCompDef> m_array;

        protected
        CyCompDefMgr(
            CyArchiver ar
        )
        {
        }

        public
        CyCompDefMgr( DralaLix design )
        {
            // Resolves the reserved implicit-width name through the design's name manager once, at
            // construction.
            m_implicitWidth = new CyName(
                design.NameMgr.FindName(
                    IMPLICIT_WIDTH_NAME
                )
            );
            m_tree = new CyRBTree<CyCompDef,string>();
            m_array = new CyVector<CyCompDef>();
        }

        public
        CyCompDef Locate( CyName name )
        {
            return Locate( name.Value );
        }

        public
        CyCompDef Locate( string name )
        {
            // Returns null when no definition has that name.
            CyRBNode<CyCompDef,string> n = m_tree.LocateByKey( name );
            if ( n != null ) { return n.Data; }
            return null;
        }

        /// <summary>
        /// compId is the zero-based insertion index. Out-of-range handling is left to CyVector's
        /// indexer.
        /// </summary>
        public
        CyCompDef Locate( int compId )
        {
            return m_array[ compId ];
        }

        /// <summary>
        /// Both indexes receive every insert, so their counts must match.
        /// </summary>
        public
        void AssertValid()
        {
            Trace.Assert( m_tree.Count == m_array.Count );
        }

        public
        void Print(
            TextWriter dst,
            CyPrintStyle style
            )
        {
            CyPrintStyle.PrintHeader(
                dst, style,
                "Component Definitions"
            );

            switch ( style.Level )
            {

                default:
                {
                    break;
                }

                case CyPrintStyleLevel.VERBOSE_2:
                case CyPrintStyleLevel.VERBOSE_1:
                {
                    // Definitions print in tree order, which is ordered by name.
                    foreach ( CyCompDef cd in m_tree )
                    {
                        cd.Print( dst, style );
                        dst.WriteLine();
                    }
                    dst.WriteLine();

                    CyPrintStyle.PrintIndent( dst, style );
                    dst.WriteLine(
                        "TotalItemCount(CompDefs) = " + ItemCount
                    );

                    break;
                }

                case CyPrintStyleLevel.TABULAR:
                {
                    CyPrintStyle.PrintIndent( dst, style );
                    dst.WriteLine(
                        "TotalItemCount(CompDefs) = " + ItemCount
                    );

                    break;
                }

                case CyPrintStyleLevel.TERSE:
                {
                    CyPrintStyle.PrintIndent( dst, style );
                    dst.WriteLine(
                        "TotalItemCount(CompDefs) = " + ItemCount
                    );

                    break;
                }

            }

        }

        public
        int ItemCount
        {
            get
            {
                return m_tree.Count;
            }
        }

        public CyName
        ImplicitWidth
        {
            get
            {
                return m_implicitWidth;
            }
        }

        public
        IEnumerator<CyCompDef>
        GetEnumerator()
        {
            return m_tree.GetEnumerator();
        }

        System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Called from the CyCompDef constructor. It adds the definition to both indexes, keeping
        /// them the same size.
        /// </summary>
        internal
        void pvt_Insert( CyCompDef cd )
        {
            m_tree.Add( cd );
            m_array.Add( cd );
        }

    }

    /// <summary>
    /// A registry of component instances, indexed by instance name and grouped by definition name.
    /// </summary>
    [CyTypeMapper]
    [Guid("B0AA0F7B-056F-4116-B1F8-3428C22DCE62")]
    [CySerializable(Version=1)]
    public class CyCompMgr
        : IEnumerable<CyComp>
    {

        readonly DralaLix m_design;
        readonly CyDictionary<string, CyComp> m_compsByName;
        /// <summary>
        /// Maps a definition name to the components built from it. An entry exists only while at
        /// least one such component is registered.
        /// </summary>
        readonly CyDictionary<string, CyVector<CyComp>> m_compsByCompDefName;

        protected
        CyCompMgr(
            CyArchiver ar
        )
        {
        }

        public
        CyCompMgr( DralaLix design )
        {
            m_design = design;
            m_compsByName = new CyDictionary<string, CyComp>();
            m_compsByCompDefName = new CyDictionary<string, CyVector<CyComp>>();
        }

        public
        CyComp Locate( CyName name )
        {
            return Locate( name.Value );
        }

        /// <summary>
        /// Returns null when no component has that name.
        /// </summary>
        public
        CyComp Locate( string name )
        {
            CyComp c;
            m_compsByName.TryGetValue( name, out c );
            return c;
        }

        public
        void ReplaceSignal(
            CySignal from,
            CySignal to
        )
        {
            // This overload passes true for insOnly.
            ReplaceSignal( from, to, true );
        }

        public
        void ReplaceSignal(
            CySignal from,
            CySignal to,
            bool insOnly
        )
        {
            // Every component is asked to swap the signal. The insOnly flag is passed to each one
            // unchanged.
            foreach ( CyComp comp in m_compsByName.Values )
            {
                comp.ReplaceSignal( from, to, insOnly );
            }
        }

        public
        void AssertValid()
        {
        }

        public
        void Print(
            TextWriter dst,
            CyPrintStyle style
        )
        {

            CyPrintStyle.PrintHeader( dst, style, "Components" );

            CyCompDefMgr defMgr = m_design.CompDefMgr;

            switch ( style.Level )
            {

                default:
                {
                    break;
                }

                case CyPrintStyleLevel.VERBOSE_2:
                case CyPrintStyleLevel.VERBOSE_1:
                {
                    foreach ( CyComp comp in m_compsByName.Values )
                    {
                        comp.Print( dst, style );
                        dst.WriteLine();
                    }
                    dst.WriteLine();

                    // One tally line per definition, in the definition manager's name order,
                    // including definitions with a count of 0.
                    foreach ( CyCompDef compDef in defMgr )
                    {
                        CyPrintStyle.PrintIndent( dst, style );
                        dst.WriteLine(
                            "Count("
                            + compDef.Name
                            + ") = " + GetCompTallyFor( compDef )
                        );
                    }
                    dst.WriteLine();

                    CyPrintStyle.PrintIndent( dst, style );
                    dst.WriteLine(
                        "TotalItemCount(Components) = " + ItemCount
                    );

                    break;
                }

                case CyPrintStyleLevel.TABULAR:
                {
                    foreach ( CyCompDef compDef in defMgr )
                    {
                        CyPrintStyle.PrintIndent( dst, style );
                        dst.WriteLine(
                            "Count("
                            + compDef.Name
                            + ") = " + GetCompTallyFor( compDef )
                        );
                    }
                    dst.WriteLine();

                    CyPrintStyle.PrintIndent( dst, style );
                    dst.WriteLine(
                        "TotalItemCount(Components) = " + ItemCount
                    );

                    break;
                }

                case CyPrintStyleLevel.TERSE:
                {
                    CyPrintStyle.PrintIndent( dst, style );
                    dst.WriteLine(
                        "TotalItemCount(Components) = " + ItemCount
                    );

                    break;
                }

            }
        }

        public void CleanUpEqnsPorts()
        {
            foreach ( CyComp comp in m_compsByName.Values )
            {
                comp.CleanUpEqnsPorts();
            }
        }

        public
        int ItemCount
        {
            get
            {
                return m_compsByName.Count;
            }
        }

        public
        int GetCompTallyFor( CyCompDef compDef )
        {
            return GetCompTallyFor(compDef.Name);
        }

        /// <summary>
        /// Returns 0 when no component of that definition is registered.
        /// </summary>
        public
        int GetCompTallyFor( string compDefName )
        {
            CyVector<CyComp> comps;
            if (!m_compsByCompDefName.TryGetValue(compDefName, out comps))
            {
                return 0;
            }
            return comps.Count;
        }

        public
        IEnumerator<CyComp> GetEnumerator()
        {
            return m_compsByName.Values.GetEnumerator();
        }

        System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        //
        //  internal methods
        //

        internal
        void pvt_AttachControlFileAttributes( CyComp comp )
        {

            // Finds control-file lines matching this component's name for "label" and writes each
            // attribute into the component's property set. Every line that is applied is flagged
            // as applied in the control file.
            CyControlFile.SearchRslt rslt = new CyControlFile.SearchRslt();
            CyControlFile cf = m_design.DB.ControlFile;
            CyNameMgr nameMgr = m_design.DB.NameMgr;

            cf.Match( rslt, comp.Name.Value, "label", false );

            for ( int i=0; i<rslt.Count; i++ )
            {

                bool attrCollision = false;
                CyControlFileAttributeLine line = rslt[ i ];
                CyName attrName = nameMgr.FindName( line.Name );
                CyName attrVal;
                CyPropSet pset = comp.PropSet;
                CyProp prop;

                int intVal;

                switch ( line.AttrType )
                {

                    case CyControlFileAttributeLine.AttrTypes.Enum:
                    // An enum value is stored as its integer form.
                    intVal = line.GetIntEnumValue( cf );

                    //Check for attribute collision...
                    prop = pset.Locate( attrName );
                    // A collision is flagged unless an existing property already holds the same
                    // type and value. This includes the case where no property exists yet.
                    if ( prop == null || !prop.IsType<int>() ||
                         prop.GetAs<int>() != intVal )
                    {
                        attrCollision = true;
                    }

                    // An existing string-typed property is destroyed before the integer is
                    // inserted.
                    if ( prop != null && prop.IsType<string>() )
{
                        pset.Destroy( prop);
                    }
                    pset.Insert(attrName, intVal);

                    cf.FlagAppliedAttribute( line.Pattern );
                    break;

                    case CyControlFileAttributeLine.AttrTypes.String:
                    attrVal = nameMgr.FindName( line.StringValue );

                    //Check for attribute collision...
                    prop = pset.Locate( attrName );
                    if ( prop == null || !prop.IsType<string>() ||
                         prop.GetAsString() != attrVal )
                    {
                        attrCollision = true;
                    }

                    pset.Insert( attrName, attrVal );

                    cf.FlagAppliedAttribute( line.Pattern );
                    break;

                    case CyControlFileAttributeLine.AttrTypes.Integer:
                    intVal = line.IntValue;

                    //Check for attribute collision...
                    prop = pset.Locate( attrName );
                    if ( prop == null || !prop.IsType<int>() ||
                         prop.GetAs<int>() != intVal )
                    {
                        attrCollision = true;
                    }

                    pset.Insert(attrName, intVal);

                    cf.FlagAppliedAttribute( line.Pattern );
                    break;

                }

                // Overrides are reported only when a design, database and options are present and
                // the verbose level is 3 or higher.
                if (attrCollision &&
                    m_design != null &&
                    m_design.DB !=null &&
                    m_design.DB.Options != null &&
                    m_design.DB.Options.VerboseLevel >= 3)
                {
                    //  Log that an attribute value is being overridden
                    string type = null;
                    // Exact, Case and NoCase map to rule-type strings. Any other match type leaves
                    // type null.
                    switch (line.MatchType)
                    {
                        case CyControlFileAttributeLine.MatchTypes.Exact:   type = "FIXEDATTRIBUTE"; break;
                        case CyControlFileAttributeLine.MatchTypes.Case:    type = "CSATTRIBUTE"; break;
                        case CyControlFileAttributeLine.MatchTypes.NoCase:  type = "ATTRIBUTE"; break;
                    }
                    string rule     = line.Pattern;
                    string attribute= line.Name;
                    string instance = comp.Name.Value;

                    NorleNo.Common.Base.CyApp app = NorleNo.Common.Base.CyApp.GetCurrentApp();

                    ddb.SetAttributeFromRule(
                        app.MessageManager,
                        app.ExecutableName,
                        type,
                        rule,
                        attribute,
                        instance
                    );
                }
            }
        }

        internal
        void pvt_Insert( CyComp comp )
        {

            // Registered under its instance name, which is also the key that Locate and pvt_Remove
            // use.
            m_compsByName.Add( comp.Name, comp );

            CyVector<CyComp> comps;
            if ( !m_compsByCompDefName.TryGetValue(
                    comp.CompDef.Name, out comps
                ) )
            {
               // Creates the group the first time a definition name is seen, then appends to it.
               m_compsByCompDefName[comp.CompDef.Name] =
                comps = new CyVector<CyComp>();
            }
            comps.Add(comp);

            // Attributes are applied only when the database has a control file.
            if ( m_design.DB.ControlFile != null )
            {
                pvt_AttachControlFileAttributes( comp );
            }

        }

        internal
        void pvt_Remove( CyComp comp )
        {
            // Removal uses the same two keys that pvt_Insert used, so the component's name and
            // definition must not change while it is registered.
            m_compsByName.Remove( comp.Name );

            CyVector<CyComp> comps;
            if ( m_compsByCompDefName.TryGetValue(
                    comp.CompDef.Name, out comps
                ) )
            {
                // A group of size 1 is dropped whole, so GetCompTallyFor returns 0 for that
                // definition afterward.
                if ( comps.Count > 1 )
                {
                    comps.Remove( comp );
                }
                else
                {
                    m_compsByCompDefName.Remove( comp.CompDef.Name );
                }
            }

            // Component-side cleanup runs after both indexes have forgotten the component.
            comp.CleanUpAfterRemove();
        }
    }
}
