using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// This attribute is inspected by the CyBinaryConverter to determine what version
    /// to serialize.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=false)]
    public class CySerializable : Attribute
    {
        /// <summary>
        /// Set the version of the class.
        /// </summary>
        public uint Version
        {
            get { return m_version; }
            set { m_version = value; }
        }


        /// <summary>
        /// Determine if the type wants the ability to cap the serialzing.
        /// </summary>
        public bool IsCapped
        {
            get { return m_isCapped; }
            set { m_isCapped = value; }
        }

        /// <summary>
        /// Determine if the type is going to have its deserializing operation deferred.
        /// </summary>
        public bool IsDeferred
        {
            get { return m_isDeferred; }
            set { m_isDeferred = value; }
        }


        /// <summary>
        /// Default the version to one when created.
        /// </summary>
        public CySerializable()
        {
            m_version = 1;
            m_isCapped = false;
            m_isDeferred = false;
        }


        static CySerializable()
        {
            s_defaultSerializableAttr = new CySerializable();
            m_typeAttrMap = new Dictionary<Type, CySerializable>();
        }


        /// <summary>
        /// This is a low level implementation used by the CyBinaryConverter only. The version
        /// numbers are never cached in the archivers so this function is only used for the
        /// BeginSerializable* functions.
        ///
        /// This is a bit awkward to cache the instances but it would also be awkward to walk
        /// the class hierarchy to ensure the base class wasn't versioned during the walk.
        /// </summary>
        public static CySerializable HasAttribute(Type type)
        {
            CySerializable attrib = null;
            
            // Resolve array references to the pointed to type.
            if (type.IsArray)
            {
                // Walk down through multi-dimensional arrays too.
                Type it = type.GetElementType();
                // A jagged array such as int[][] has an element type that is itself an array, so
                // keep unwrapping until a non-array type is reached.
                while(it.IsArray)
                {
                    it = it.GetElementType();
                }
                type = it;
            }

            // The cache is shared by all threads, so every lookup and insert happens under this
            // lock.
            lock (m_typeAttrMap)
            {
                // See if it's in the map.
                if (!m_typeAttrMap.TryGetValue(type, out attrib))
                {
                    // Is this a builtin type? If so return a default attribute. They
                    // get no attributes associated with them and therefore just need
                    // to return some non-null value.
                    if (IsBuiltinType(type))
                    {
                        // Builtin types return the shared default attribute without being cached;
                        // callers get a non-null value with Version 1.
                        return s_defaultSerializableAttr;
                    }
                
                    // It's not in the map so see if there's an attribute.
                    object[] attribs = type.GetCustomAttributes(typeof(CySerializable), false);

                    // Did we find one?
                    if (attribs.Length > 0)
                    {
                        // Inherit is false in the lookup, so a class only counts as versioned by
                        // its own attribute, never by one on a base class.
                        attrib = (CySerializable)attribs[0];
                    }


                    // Cache the attribute even if it is null. This speeds things up
                    // since there aren't many exceptions to the fact that a class has
                    // a CySerializable attribute. This is used by the BeginSerializable*
                    // functions.
                    m_typeAttrMap.Add(type, attrib);
                }

                return attrib;
            }
        }


        /// <summary>
        /// Test for the built-in types which don't have the serializable attribute.
        /// </summary>
        public static bool IsBuiltinType(Type t)
        {
            // IsArray is checked here as well because callers may pass an array type directly
            // rather than through HasAttribute.
            return t == typeof(object)
                   || t == typeof(string)
                   || t == typeof(Array)
                   || t == typeof(ValueType)
                   || t.IsPrimitive 
                   || t.IsArray;
        }


        #region Private Implementation.
        private uint m_version;
        private static Dictionary<Type, CySerializable> m_typeAttrMap;
        private bool m_isCapped;
        private bool m_isDeferred;
        private static CySerializable s_defaultSerializableAttr;

        #endregion
    }
}
