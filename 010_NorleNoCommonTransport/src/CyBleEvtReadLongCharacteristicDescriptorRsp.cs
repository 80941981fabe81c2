/*
 * Represents a GATT event packet holding the result of a long characteristic-descriptor read: the
 * echoed command opcode, a connection handle and a value of variable length. On the wire the value
 * is preceded by a 16-bit length, which the constructor emits and Parse reads back to size the
 * array.
 */
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
	public class CyBleEvtReadLongCharacteristicDescriptorRsp : CyBleEventPacket
	{
		public const ushort OPCODE = 0x060B;

		public readonly ushort CommandOpCode;

		public readonly ushort ConnectionHandle;

		public readonly byte[] DescriptorValue;

		/// <summary>
		/// descriptorValue must not be null, since its Length is written as a 16-bit word ahead of
		/// the bytes.
		/// </summary>
		public CyBleEvtReadLongCharacteristicDescriptorRsp(ushort commandOpCode, ushort connectionHandle, byte[] descriptorValue) :
			base(CyBleCommandCategory.GATT, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode),
																		  new CyBlePacketParamWord(connectionHandle),
																		  new CyBlePacketParamWord((ushort)descriptorValue.Length),
																		  CyBlePacket.ConvertArray(descriptorValue)))
		{
			CommandOpCode = commandOpCode;
			ConnectionHandle = connectionHandle;
			DescriptorValue = descriptorValue;
		}

		public static CyBleEvtReadLongCharacteristicDescriptorRsp Parse(CyByteStream bytes)
		{
			return Parse(bytes, 12, OPCODE, (stream, paramBytes) =>
			{
				var commandOpCode = bytes.ExtractUInt16();

				var connectionHandle = bytes.ExtractUInt16();

				// The length word decides how many single bytes follow. A length of 0 yields an
				// empty array, and the 16-bit field can describe at most 65535 bytes.
				var length = bytes.ExtractUInt16();

				var rsp = new byte[length];

				for (int i = 0; i < rsp.Length; i++)
				{
					rsp[i] = bytes.ExtractUInt8();
				}

				return new CyBleEvtReadLongCharacteristicDescriptorRsp(commandOpCode, connectionHandle, rsp);
			});
		}
	}
}
