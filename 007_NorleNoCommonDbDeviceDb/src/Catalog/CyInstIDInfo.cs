/*
 * Mutable pair of two strings: a GUID path and a hierarchical name, both set by the constructor
 * and freely reassignable.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyInstIDInfo
    {
        public string GUID
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public CyInstIDInfo(string guidPath, string hierName)
        {
            GUID = guidPath;
            Name = hierName;
        }
    }
}
