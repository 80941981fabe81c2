using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// The application as the automation client sees it.
    /// </summary>
    public class CyAutoApp
    {
        /// <summary>
        /// True once the program has loaded its plug-ins and can take automation requests.
        /// </summary>
        public bool IsReadyForAutomation { get; private set; }

        public event EventHandler ReadyForAutomation;

        public void CreatorReadyForAutomation()
        {
            IsReadyForAutomation = true;
            ReadyForAutomation?.Invoke(this, EventArgs.Empty);
        }
    }
}
