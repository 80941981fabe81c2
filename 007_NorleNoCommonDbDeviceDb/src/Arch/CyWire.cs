using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A routing wire, held by its owner on a track.
    /// </summary>
    public class CyWire
    {
    }
}
