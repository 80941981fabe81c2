/*
 * Encodes a descriptor entry as a declaration handle word followed by a UUID parameter. GetBytes
 * writes the handle low byte first and appends the UUID's own bytes at offset BASE_SIZE. Parse
 * reads the handle and lets CyBlePacketParamUuid.Parse consume the UUID.
 */
using System;
using System.Text;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamDescriptor : ICyBlePacketParam
    {
        private const int BASE_SIZE = 2;

        public readonly ushort DeclarationHandle;
        public readonly CyBlePacketParamUuid DescriptorUuid;
        
        public int Size
        {
            // Size comes from CyBlePacketParamUuid.SIZE for the UUID's type, while GetBytes sizes
            // its buffer from the UUID's actual byte array.
            get { return BASE_SIZE + CyBlePacketParamUuid.SIZE(DescriptorUuid.UuidType); }
        }

        public CyBlePacketParamDescriptor(ushort declarationHandle, CyBlePacketParamUuid descriptorUuid)
        {
            DeclarationHandle = declarationHandle;
            DescriptorUuid = descriptorUuid;
        }

        public byte[] GetBytes()
        {
            var uuidBytes = this.DescriptorUuid.GetBytes();
            // The handle fills the first two bytes, so the UUID copy starts at index 2.
            var bytes = new byte[BASE_SIZE + uuidBytes.Length];
            bytes[0] = (byte)(this.DeclarationHandle);
            bytes[1] = (byte)(this.DeclarationHandle >> 8);
            Array.Copy(uuidBytes, 0, bytes, BASE_SIZE, uuidBytes.Length);

            return bytes;
        }

        public static CyBlePacketParamDescriptor Parse(CyByteStream bytes)
        {
            ushort declarationHandle = bytes.ExtractUInt16();
            CyBlePacketParamUuid descriptorUuid = CyBlePacketParamUuid.Parse(bytes);

            return new CyBlePacketParamDescriptor(declarationHandle, descriptorUuid);
        }

    }
}
