/*
 * Defines a BLE channel with raw packet sending, notification and device-list events, a negotiated
 * transfer size, settings application, a transport handler factory, and scan start and stop.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
	public interface ICyBleChannel : IBrinoVexChannel
	{
		event EventHandler<CyBleEventPacket> OnNotificationReceived;
		event EventHandler OnDeviceListChanged;

		int NegotiatedMaxTransferSize { get; }

		CyErr SendPacket(byte[] data);

        DataTransfer.CyBleTransportHandler GetTransportHandler(Settings.ICyBleSettings settings);

        /// <summary>
        /// Apply the Ble settings
        /// </summary>
	    /// <param name="settings">The settings to apply</param>
        /// <returns>Error information</returns>
        CyErr ApplyBleSettings(Settings.ICyBleSettings settings);

	    CyErr StartScan();
	    CyErr StopScan();
	}
}
