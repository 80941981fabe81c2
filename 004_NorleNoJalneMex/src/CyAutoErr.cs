using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Result of an automation call: Ok, or an error with its message.
    /// </summary>
    [Serializable]
    public class CyAutoErr : MarshalByRefObject
    {
        public static readonly CyAutoErr Ok = new CyAutoErr();

        public readonly bool IsOk;
        public readonly string Message;

        private CyAutoErr()
        {
            IsOk = true;
            Message = String.Empty;
        }

        public CyAutoErr(Exception ex)
        {
            IsOk = false;
            Message = ex.Message;
        }

        public override object InitializeLifetimeService() { return null; }
    }
}
