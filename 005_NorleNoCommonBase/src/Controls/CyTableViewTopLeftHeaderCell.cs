namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The header cell in the corner above the row headers; it never scrolls.
    /// </summary>
    public class CyTableViewTopLeftHeaderCell : CyTableViewHeaderCell
    {
        internal override CyTableViewBase.CyCoordinateSystem CoordinateSystem
        {
            get { return CyTableViewBase.CyCoordinateSystem.Client; }
        }

        public override bool Frozen
        {
            get { return true; }
        }

        public override CyTableViewStyle InheritedStyle
        {
            get { return OwningTable != null ? CombineStyles(Style, OwningTable.DefaultColumnHeadersStyle) : Style; }
        }
    }
}
