using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A characteristic together with its UUID: declaration handle, flags, value handle, then the
    /// UUID bytes.
    /// </summary>
    public class CyBlePacketParamCharacteristicWithUuid : ICyBlePacketParam
    {
        public readonly CyBlePacketParamCharacteristic Characteristic;
        public readonly CyBlePacketParamUuid CharacteristicUUID;

        /// <summary>
        /// The 5 bytes of the characteristic, plus a UUID whose length depends on its type.
        /// </summary>
        public int Size
        {
            get { return CyBlePacketParamCharacteristic.SIZE + CyBlePacketParamUuid.SIZE(CharacteristicUUID.UuidType); }
        }

        public CyBlePacketParamCharacteristicWithUuid(CyBlePacketParamCharacteristic characteristic, CyBlePacketParamUuid characteristicUuid)
        {
            Characteristic = characteristic;
            CharacteristicUUID = characteristicUuid;
        }

        public byte[] GetBytes()
        {
            byte[] characteristic = Characteristic.GetBytes();
            byte[] uuid = CharacteristicUUID.GetBytes();
            byte[] bytes = new byte[characteristic.Length + uuid.Length];
            Array.Copy(characteristic, bytes, characteristic.Length);
            Array.Copy(uuid, 0, bytes, characteristic.Length, uuid.Length);
            return bytes;
        }

        /// <summary>
        /// Reads the fields in the order GetBytes writes them; the UUID comes last because its
        /// length varies.
        /// </summary>
        public static CyBlePacketParamCharacteristicWithUuid Parse(CyByteStream bytes)
        {
            CyBlePacketParamCharacteristic characteristic = CyBlePacketParamCharacteristic.Parse(bytes);
            CyBlePacketParamUuid uuid = CyBlePacketParamUuid.Parse(bytes);
            return new CyBlePacketParamCharacteristicWithUuid(characteristic, uuid);
        }
    }
}
