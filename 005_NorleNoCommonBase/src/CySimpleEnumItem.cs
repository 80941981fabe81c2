/*
 * Holds one named integer enumeration entry with an identifier, a value and an optional display
 * name that falls back to the identifier when empty. A flag records whether that fallback is in
 * use. The display name setter, the main constructor and the deserialization fixup each recompute
 * the flag from the stored display name, while the prefixed copy carries it over.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [CySerializable(Version = 2)]
    [CyTypeMapper()]
    [Guid("48C05084-ABF9-4446-9BC8-F4253403C35E")]
    public class CySimpleEnumItem
    {
        #region Class Members
        private string m_idName;        
        private int m_value;
        private string m_displayName;
        private bool m_conflicted;
        private CyVersion m_version;
        private string m_errorMsg;
        /// <summary>
        /// True when no display name of its own is stored, so DisplayName shows the identifier
        /// instead.
        /// </summary>
        private bool m_usingDefaultDisplayName;
        #endregion

        #region Class Properties (getters, setters)
        public string IdName
        {
            get { return m_idName; }
        }

        public string DisplayName
        {
            get
            {
                // Example: id "A" with an empty display name returns "A"; with "Alpha" it returns
                // "Alpha".
                if (!string.IsNullOrEmpty(m_displayName))
                {
                    return m_displayName;   
                }
                return m_idName;
            }
            set 
            { 
                m_displayName = value;
                m_usingDefaultDisplayName = string.IsNullOrEmpty(m_displayName);
            }
        }

        public string RealDisplayName
        {
            get { return m_displayName;  }  // Use only for saving
        }

        public int Value
        {
            get { return m_value;  }
            set { m_value = value; }
        }

        public bool Conflicted
        {
            get { return m_conflicted;  }
            set { m_conflicted = value; }
        }

        public CyVersion Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public string ErrorMsg
        {
            get { return m_errorMsg;  }
            set { m_errorMsg = value; }
        }

        public bool IsUsingDefaultDisplayName
        {
            get { return m_usingDefaultDisplayName; }
        }
        #endregion

        #region Construction
        public CySimpleEnumItem(string name)
            : this(name, 0)
        { }

        /// <summary>
        /// The shorter constructors chain here with value 0 and an empty display name, so the
        /// fallback flag starts true.
        /// </summary>
        public CySimpleEnumItem(string name, int value) : this(name, value, string.Empty)
        { }

        public CySimpleEnumItem(string name, int value, string dpyName)
        {
            m_idName = name;    
            m_value = value;
            m_displayName = dpyName;
            m_conflicted = false;
            m_version = new CyVersion();
            m_errorMsg = String.Empty;
            m_usingDefaultDisplayName = string.IsNullOrEmpty(m_displayName);
        }

        // Protected constructor for deserialization.
        protected CySimpleEnumItem(CyArchiver ar)
        { }
        #endregion

        #region Method
        public override string ToString()
        {
            // Example: id "A", no display name and value 3 gives "A (A) 3".
            return IdName + " (" + DisplayName + ") " + Value;
        }
        #endregion

        internal CySimpleEnumItem GetFullyQualifiedCopy(string prefix)
        {
            // DisplayName passes the resolved name, so the constructor alone would clear the flag
            // whenever the identifier is non-empty; the initializer restores it. Example: prefix
            // "X." on id "A" with no display name gives id "X.A", display name "A", flag still
            // true.
            return new CySimpleEnumItem(
                string.Format("{0}{1}", prefix, m_idName),
                m_value,
                DisplayName
            )
            {
                m_usingDefaultDisplayName = IsUsingDefaultDisplayName
            };

        }

        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Archives older than version 2 lack the flag, so it is rebuilt from the stored
            // display name.
            if (oldCD.Version < 2)
            {
                m_usingDefaultDisplayName = string.IsNullOrEmpty(m_displayName);
            }
        }
    }
}
