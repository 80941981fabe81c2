/*
 * Remotable info type holding no fields; its remoting lease is unlimited.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoFwkSaveAsInfo : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }
    }
}
