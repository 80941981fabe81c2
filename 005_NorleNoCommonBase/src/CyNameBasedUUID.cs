using System;
using System.Security.Cryptography;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Declares a public read-only Guid and a constructor taking namespace and name.
    /// </summary>
    public class CyNameBasedUUID
    {
        public readonly Guid Guid;

        public CyNameBasedUUID(Guid namespaceId, string name)
        {
        }
    }
}
