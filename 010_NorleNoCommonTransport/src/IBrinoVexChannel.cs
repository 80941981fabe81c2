/*
 * Declares the base channel contract that the JTAG, SWD, SWV, serial, SPI and USB channel
 * interfaces here extend. It covers device enumeration, acquiring the channel and single targets,
 * property configuration, status reporting and programmer creation. Most operations return a
 * CyErr, while the property calls return a bool.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.Transport
{
    public interface IBrinoVexChannel
    {
        #region Methods
        CyErr SetActiveTransferType(CyAutoDbgProtocol protocol);

        string GetStatusReport(bool justVersion);

        bool ConfigureProperties();

        bool ApplyAllProperties();

        /// <summary>
        /// Takes an int value with a string name, unlike IBrinoVexHandler.SetParameter, which takes
        /// all strings.
        /// </summary>
        bool SetProperty(string prop, int value);

        /// <summary>
        /// Enumerate targets, check that everything is working properly,
        /// check for and fail if another piece of software has control of the transport hardware.
        /// </summary>
        CyErr EnumerateDevices(bool detailedSearch, out bool changed);

        CyErr PortAcquire(CyPortAcquireData portAcquireData);

        void TryUpdateUnknownTargets();

        CyErr AcquireChannel();

        CyErr UnacquireChannel();

        /// <summary>
        /// Acquire and Unacquire work on ICyUsableTarget, so a target has to implement that
        /// interface to be acquired here.
        /// </summary>
        CyErr Acquire(ICyUsableTarget target);

        CyErr Unacquire(ICyUsableTarget target);

        /// <summary>
        /// The constraint lets only channel interface types be passed as T.
        /// </summary>
        bool IsTransportActive<T>() where T : IBrinoVexChannel;

        CyErr ResetDevices();

        ICyProgrammer CreateProgrammer();
        #endregion

        #region Properties

        string Name { get; }
        string Serialize { get; }
        bool IsAcquired { get; }
        ICyChannelMgr ChannelMgr { get; }

        /// <summary>
        /// Kept apart from Targets, which is a lazy IEnumerable without a count of its own.
        /// </summary>
        int NumberOfTargets { get; }
        IEnumerable<IBrinoVexTarget> Targets { get; }
        IEnumerable<CyAutoDbgProtocol> SupportedTransferTypes { get; }

        bool VisualIdentify { get; set; }
        
        double OperatingFrequency { get; }
        BrinoVexPowered TargetInterfacePowered { get; }
        bool IsStreamingBased { get; }
        #endregion
    }
}
