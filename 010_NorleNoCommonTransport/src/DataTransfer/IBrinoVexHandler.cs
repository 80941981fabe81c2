/*
 * Declares a data-transfer handler with options and size limits, string-keyed parameter setting,
 * connect and disconnect calls, and address-based reads and writes that each report a CyErr.
 * ReadData passes its result by ref, so an implementation may replace the caller's array.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Transport.DataTransfer
{
    public interface IBrinoVexHandler
    {
        #region Properties

        BrinoVexOptions Options { get; }
        int MaxTransferSize { get; }
        int MemoryOffsetSize { get; }
        string SummaryInfo { get; }

        #endregion

        #region Methods

        CyErr SetParameter(string protocol, string setting, string value);
        CyErr ApplyProperties();
        CyErr ChannelConnect();
        CyErr ChannelDisconnect();
        CyErr ReadData(int addr, int size, ref byte[] result);
        CyErr WriteData(int addr, byte[] data);

        #endregion
    }
}
