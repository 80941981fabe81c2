using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A port of a component instance: one bit (Offset) of a port definition, with its signal.
    /// </summary>
    public class CyPort
    {
        public CyPort(CyPortDef portDef, int offset)
        {
            PortDef = portDef;
            Offset = offset;
        }

        public CyPortDef PortDef { get; private set; }

        public int Offset { get; private set; }

        public CySignal Signal { get; set; }
    }
}
