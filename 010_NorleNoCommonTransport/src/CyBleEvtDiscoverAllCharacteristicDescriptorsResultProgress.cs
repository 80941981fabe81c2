using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Event carrying one batch of descriptors found during descriptor discovery on a connection.
    /// </summary>
    public class CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress : CyBleEventPacket
    {
        public const ushort OPCODE = 0x0605;

        public readonly ushort CommandOpCode;
        public readonly ushort ConnectionHandle;
        public readonly CyBlePacketParamDescriptor[] Descriptors;

        public CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress(ushort commandOpCode, ushort connectionHandle, CyBlePacketParamDescriptor[] descriptors)
            : base(CyBleCommandCategory.GATT, OPCODE, GetParams(new CyBlePacketParamWord(commandOpCode), new CyBlePacketParamWord(connectionHandle), descriptors))
        {
            CommandOpCode = commandOpCode;
            ConnectionHandle = connectionHandle;
            Descriptors = descriptors;
        }

        public static CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress Parse(CyByteStream bytes)
        {
            return Parse(bytes, 10, OPCODE, delegate(CyByteStream stream, ushort paramBytes)
            {
                ushort commandOpCode = bytes.ExtractUInt16();
                ushort connectionHandle = bytes.ExtractUInt16();

                var descriptors = new System.Collections.Generic.List<CyBlePacketParamDescriptor>();
                // paramBytes counts the opcode too, so the opcode and the two words read make 6;
                // each descriptor adds its own Size until the parameters are used up.
                int countBytes = 2 + 2 + 2;
                while (paramBytes > countBytes)
                {
                    var descriptor = CyBlePacketParamDescriptor.Parse(stream);
                    countBytes += descriptor.Size;
                    descriptors.Add(descriptor);
                }

                return new CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress(commandOpCode, connectionHandle, descriptors.ToArray());
            });
        }
    }
}
