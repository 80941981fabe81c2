using System;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// A match: its file, its line and column (from 1) and the text matched.
    /// </summary>
    [Serializable]
    public class CyAutoFwkFindResult : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        public string FileName { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }
        public string Text { get; set; }
    }
}
