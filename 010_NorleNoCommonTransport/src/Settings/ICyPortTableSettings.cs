/*
 * Holds the selected port as a settable string.
 */
namespace NorleNo.Common.Transport.Settings
{
    public interface ICyPortTableSettings
    {
        #region Properties

        string SelectedPort { get; set; }

        #endregion
    }
}
