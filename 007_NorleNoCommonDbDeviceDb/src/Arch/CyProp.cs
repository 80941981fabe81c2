using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A named property value of a component: an int or a string.
    /// </summary>
    public class CyProp
    {
        private readonly object m_value;

        public CyProp(CyName name, object value)
        {
            Name = name;
            m_value = value;
        }

        public CyName Name { get; private set; }

        public bool IsType<T>()
        {
            return m_value is T;
        }

        public T GetAs<T>()
        {
            return (T)m_value;
        }

        public string GetAsString()
        {
            return m_value as string;
        }
    }
}
