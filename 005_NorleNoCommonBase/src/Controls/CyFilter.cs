using System;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A filter on one property: a value passes when it contains the filter text, ignoring case.
    /// An empty filter text lets every value pass.
    /// </summary>
    public class CyFilter
    {
        public CyFilter(string propertyName, string filterString)
        {
            PropertyName = propertyName;
            FilterString = filterString ?? string.Empty;
        }

        public string PropertyName { get; private set; }
        public string FilterString { get; private set; }

        public bool PassesFilter(string value)
        {
            if (FilterString.Length == 0)
            {
                return true;
            }
            return value != null && value.IndexOf(FilterString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
