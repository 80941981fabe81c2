/*
 * Holds one characteristic entry with three fields (declaration handle, properties flag and value
 * handle) and converts it to and from five bytes.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamCharacteristic : ICyBlePacketParam
    {
        /// <summary>
        /// Matches GetBytes: two bytes for each handle plus one for the flag.
        /// </summary>
        public const int SIZE = 5;
        public readonly UInt16 DeclarationHandle;
        public readonly CyCharacteristicPropertiesFlag CharacteristicPropertiesFlag;
        public readonly UInt16 ValueHandle;
        public CyBlePacketParamCharacteristic(UInt16 declarationHandle, CyCharacteristicPropertiesFlag characteristicPropertiesFlag, UInt16 valueHandle)
        {
            this.DeclarationHandle = declarationHandle;
            this.CharacteristicPropertiesFlag = characteristicPropertiesFlag;
            this.ValueHandle = valueHandle;
        }
        #region ICyBlePacketParam Members
        public byte[] GetBytes()
        {
            // Handles go out low byte first, so a DeclarationHandle of 0x1234 gives 0x34 then
            // 0x12; the flag is cast down to a single byte.
            return new byte[] { (byte)DeclarationHandle, (byte)(DeclarationHandle >> 8), (byte)CharacteristicPropertiesFlag, (byte)ValueHandle, (byte)(ValueHandle >> 8) };
        }

        /// <summary>
        /// Reads in the same field order that GetBytes writes: word, byte, word.
        /// </summary>
        public static CyBlePacketParamCharacteristic Parse(CyByteStream bytes)
        {
            UInt16 declarationHandle = bytes.ExtractUInt16();
            CyCharacteristicPropertiesFlag characteristicPropertiesFlag = (CyCharacteristicPropertiesFlag)bytes.ExtractUInt8();
            UInt16 valueHandle = bytes.ExtractUInt16();
            return new CyBlePacketParamCharacteristic(declarationHandle, characteristicPropertiesFlag, valueHandle);
        }
        #endregion
    }
}
