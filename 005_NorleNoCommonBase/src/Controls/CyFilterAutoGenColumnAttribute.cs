using System;

namespace NorleNo.Common.Base.Controls
{
   
    /// <summary>
    /// Attribute that specifies the details on the type of column and filter header type that will be design time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class CyFilterAutoGenColumnAttribute : Attribute
    {

        // the type of column that will be displayed at design time
        private CyColumnType m_colType;
        // the type of filter header type that will be displayed at design time
        private CyFilterHeaderType m_filterHeaderType;

        /// <summary>
        /// Gets the type of column that will be displayed at design time
        /// </summary>
        public CyColumnType ColumnType
        {
            // The column type and filter header type are fixed when the attribute is constructed
            // and have no setters.
            get { return m_colType; }
        }

        /// <summary>
        /// Gets the type of filter header type that will be displayed at design time
        /// </summary>
        public CyFilterHeaderType FilterHeaderType
        {
            get { return m_filterHeaderType; }
        }

        /// <summary>
        /// Initializes an instance of this class with the provided attribute values
        /// </summary>
        /// <param name="columnType">The type of column that will be displayed at design time</param>
        /// <param name="filterHeaderType">The type of filter header type that will be displayed at design time</param>
        public CyFilterAutoGenColumnAttribute(CyColumnType columnType, CyFilterHeaderType filterHeaderType)
        {
            m_colType = columnType;
            m_filterHeaderType = filterHeaderType;
        }
    }
}
