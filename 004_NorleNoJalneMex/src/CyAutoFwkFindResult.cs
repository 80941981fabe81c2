using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoFwkFindResult : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }
    }
}
