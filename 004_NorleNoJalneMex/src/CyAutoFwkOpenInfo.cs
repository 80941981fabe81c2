/*
 * Remotable info type without fields, whose remoting lease never expires.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoFwkOpenInfo : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }
    }
}
