namespace NorleNo.Framework
{
    /// <summary>
    /// An event about a margin indicator that a handler can cancel.
    /// </summary>
    public class CyCancelableMarginIndicatorEventArgs : CyMarginIndicatorEventArgs
    {
        public CyCancelableMarginIndicatorEventArgs(ICyMarginIndicator indicator)
            : base(indicator)
        {
        }

        public bool Cancel { get; set; }
    }
}
