using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoFwkFindInfo : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }
    }
}
