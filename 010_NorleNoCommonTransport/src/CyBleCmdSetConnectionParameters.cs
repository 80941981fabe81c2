/*
 * Builds a GAP command whose eleven parameters are the scan interval and window, the initiator
 * filter policy, a peer address, the local address type, the connection interval range, slave
 * latency, supervision timeout and the connection-event length bounds. The constructor wraps each
 * value as a packet parameter in a fixed order, using words for the 16-bit values and single bytes
 * for the two enums. It also stores every argument in a readonly field, so the fields mirror the
 * payload one for one.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
  [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard for generated files.")]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1502:ElementMustNotBeOverlyComplex", Justification = "Standard for generated files.")]
  public class CyBleCmdSetConnectionParameters : CyBleCommandPacket
  {
    public const UInt16 OPCODE = 65161;

    public readonly UInt16 ConnectionScanInterval;
    public readonly UInt16 ConnectionScanWindow;
    /// <summary>
    /// Sent as a single byte through a (byte) cast, so only the low eight bits of the enum value
    /// reach the packet.
    /// </summary>
    public readonly CyInitiatorFilterPolicy InitiatorFilterPolicy;
    /// <summary>
    /// This same instance is both stored here and placed directly in the parameter list, so field
    /// and payload share one object rather than a copy.
    /// </summary>
    public readonly CyBlePacketParamAddr PeerBdAddr;
    public readonly CyBlePacketParamAddr.CyBleAutoBdAddrType LocalBDAddrType;
    public readonly UInt16 ConnectionIntervalMin;
    public readonly UInt16 ConnectionIntervalMax;
    public readonly UInt16 SlaveLatency;
    public readonly UInt16 SupervisionTimeout;
    public readonly UInt16 MinimumCeLength;
    public readonly UInt16 MaximumCeLength;

    /// <summary>
    /// No argument is validated, so any 16-bit value passes through unchanged, including a minimum
    /// interval above the maximum. Keep the parameter objects in the order given to the base: scan
    /// interval, scan window, policy, address, local type, interval min and max, latency, timeout,
    /// then CE min and max.
    /// </summary>
    public CyBleCmdSetConnectionParameters(UInt16 connectionScanInterval,
                                           UInt16 connectionScanWindow,
                                           CyInitiatorFilterPolicy initiatorFilterPolicy,
                                           CyBlePacketParamAddr peerBdAddr,
                                           CyBlePacketParamAddr.CyBleAutoBdAddrType localBDAddrType,
                                           UInt16 connectionIntervalMin,
                                           UInt16 connectionIntervalMax,
                                           UInt16 slaveLatency,
                                           UInt16 supervisionTimeout,
                                           UInt16 minimumCeLength,
                                           UInt16 maximumCeLength) :
      base(CyBleCommandCategory.GAP, 2000, OPCODE, new CyBlePacketParamWord(connectionScanInterval),
                                                   new CyBlePacketParamWord(connectionScanWindow),
                                                   new CyBlePacketParamByte((byte)initiatorFilterPolicy),
                                                   peerBdAddr,
                                                   new CyBlePacketParamByte((byte)localBDAddrType),
                                                   new CyBlePacketParamWord(connectionIntervalMin),
                                                   new CyBlePacketParamWord(connectionIntervalMax),
                                                   new CyBlePacketParamWord(slaveLatency),
                                                   new CyBlePacketParamWord(supervisionTimeout),
                                                   new CyBlePacketParamWord(minimumCeLength),
                                                   new CyBlePacketParamWord(maximumCeLength))
    {
      ConnectionScanInterval = connectionScanInterval;
      ConnectionScanWindow = connectionScanWindow;
      InitiatorFilterPolicy = initiatorFilterPolicy;
      PeerBdAddr = peerBdAddr;
      LocalBDAddrType = localBDAddrType;
      ConnectionIntervalMin = connectionIntervalMin;
      ConnectionIntervalMax = connectionIntervalMax;
      SlaveLatency = slaveLatency;
      SupervisionTimeout = supervisionTimeout;
      MinimumCeLength = minimumCeLength;
      MaximumCeLength = maximumCeLength;
    }
  }
}
