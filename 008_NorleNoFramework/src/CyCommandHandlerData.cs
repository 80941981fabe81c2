using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// One registration of a command handler with the framework.
    /// </summary>
    public class CyCommandHandlerData
    {
        public CyCommandHandlerData(ICyCommandTarget target, EventHandler<CyCommandClickedEventArgs> handler, bool whenHasFocus, bool whenOnlyHandler, object data)
        {
            Target = target;
            Handler = handler;
            WhenHasFocus = whenHasFocus;
            WhenOnlyHandler = whenOnlyHandler;
            Data = data;
        }

        public ICyCommandTarget Target { get; private set; }
        public EventHandler<CyCommandClickedEventArgs> Handler { get; private set; }
        public bool WhenHasFocus { get; private set; }
        public bool WhenOnlyHandler { get; private set; }
        public object Data { get; private set; }

        /// <summary>
        /// The target's answer at the last validity pass.
        /// </summary>
        public bool IsCurrentlyValid { get; set; }
    }
}
