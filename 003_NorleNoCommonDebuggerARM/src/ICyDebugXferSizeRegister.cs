using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The AP register that sets the size of each memory transfer.
    /// </summary>
    public interface ICyDebugXferSizeRegister : ICyDebugInterfaceRegister
    {
        CyDataTransferSize TransferSize { get; set; }
    }
}
