namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Cell arguments that also say how the cell was reached (the hit-test information).
    /// </summary>
    public class CyTableViewContextualCellEventArgs : CyTableViewCellEventArgs
    {
        public CyTableViewBase.CyHitTestInfo HitInfo { get; private set; }

        public CyTableViewContextualCellEventArgs(CyTableViewBase.CyHitTestInfo hitInfo)
            : base(hitInfo != null ? hitInfo.Cell : null)
        {
            HitInfo = hitInfo;
        }
    }
}
