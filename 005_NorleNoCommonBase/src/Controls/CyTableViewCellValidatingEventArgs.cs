using System.ComponentModel;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Raised before an edited value is committed; setting Cancel keeps the cell in edit mode.
    /// </summary>
    public class CyTableViewCellValidatingEventArgs : CancelEventArgs
    {
        public CyTableViewBase.CyHitTestInfo Info { get; private set; }
        public object FormattedValue { get; private set; }

        public CyTableViewCellValidatingEventArgs(CyTableViewBase.CyHitTestInfo info, object formattedValue)
        {
            Info = info;
            FormattedValue = formattedValue;
        }
    }
}
