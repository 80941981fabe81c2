using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// DralaLix that archives its DB association so that it may be reconstituted should the same DB be used
    /// </summary>
    [CySerializable(Version = 1), Guid("763F015F-FAD4-4e1e-A516-CFE97FCF2EFB"), CyTypeMapper]
    public abstract class DralaLixMapped : DralaLix {
        #region Constructors

        // normal construction
        protected DralaLixMapped(CyDB db, int startingSigId) : base(db, startingSigId) {}

        // deserialization
        protected DralaLixMapped(CyArchiver ar) : base(ar) {}

        #endregion
    }
}
