/*
 * A debugger view of a CyPath that breaks out the directory, file name, extension and segments as
 * separate properties and hides the wrapped path field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Base.DebugSupport
{
    [ DebuggerDisplay( "{ToString()}" )]
    internal sealed class CyFileNameDebugProxy
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly CyPath m_path;

        public String DirectoryName { get { return m_path.DirectoryName.ToString(); } }
        public String FileName { get { return m_path.FileName.ToString(); } }
        public String Extension { get { return m_path.Extension; } }
        public String FileNameWithoutExtension { get { return m_path.FileNameWithoutExtension; } }
        public Boolean HasExtension { get { return m_path.HasExtension; } }
        /// <summary>
        /// RootHidden lists the segments directly as members instead of under a Segments node.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public IEnumerable<String> Segments { get { return m_path.Segments; } }

        public CyFileNameDebugProxy( CyPath p )
        {
            m_path = p;
        }

        public override string ToString()
        {
            return m_path.ToString();
        }
    }
}
