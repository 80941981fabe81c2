using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// The logical objects a block owns.
    /// </summary>
    public class CyLogObjectVec : CyVector<CyLogObject>
    {
    }
}
