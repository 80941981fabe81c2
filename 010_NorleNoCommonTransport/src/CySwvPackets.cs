/*
 * Defines two SWV packet kinds, each with one shared Instance made by a private constructor. Each
 * TryParse checks whether a byte vector starts with the kind's fixed bytes and, on a match,
 * returns that Instance.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public class CySwvSynchronizationPacket : CySwvPacket
    {
        public static readonly CySwvSynchronizationPacket Instance = new CySwvSynchronizationPacket();

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            // The vector must hold at least all six pattern bytes, five zeros then 0x80, and each
            // must match. Checking stops at the first mismatch.
            bool valid = data.Count >= Instance.Data.Length;

            var i = 0;
            while (valid && i < Instance.Data.Length)
            {                 
                valid = data[i] == Instance.Data[i];
                i++;
            }

            // A match always returns the shared Instance, never a new packet, and a failure gives
            // null.
            packet = valid ? Instance : null;

            return valid;
        }

        CySwvSynchronizationPacket()
            : base(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x80 },
                   CySwvPacketType.SYNCHRONIZATION)
        {
            
        }

        public override string ToString()
        {
            return "Sync";
        }
    }

    public class CySwvOverflowPacket : CySwvPacket
    {
        public static readonly CySwvOverflowPacket Instance = new CySwvOverflowPacket();

        public static bool TryParse(CyVector<byte> data, out CySwvPacket packet)
        {
            // Only the first byte is compared with 0x70, and at least one byte is required.
            bool valid = data.Count >= Instance.Data.Length && data[0] == Instance.Data[0];

            packet = valid ? Instance : null;

            return valid;
        }

        CySwvOverflowPacket()
            : base(new byte[] { 0x70 }, 
                   CySwvPacketType.OVERFLOW)
        {       
        }

        public override string ToString()
        {
            return "Overflow";
        }
    }
}
