/*
 * Remotable info type with no fields; its remoting lease never expires.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoFwkDocPrintInfo : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }
    }
}
