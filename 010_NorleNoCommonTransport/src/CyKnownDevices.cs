/*
 * Recognizes debug-target IDs by comparing them with masked constants and builds target objects
 * for the IDs it recognizes. IsKnownDevice answers yes or no. The JTAG and SWD factories return a
 * placeholder target named from resources, or null when no branch matches. The masks clear the
 * bits that are not compared, so IDs that differ only in those bits are treated alike.
 */
using NorleNo.Common;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Stores the device ID number for all the known devices.
    /// This is used to detect what device is on a JTAG chain and
    /// in turn create the correct target.
    /// </summary>
    public static class CyKnownDevices
    {
        public const uint ARM_DAP_ID = 0x0BA00477;
        /// <summary>
        /// Clears the top nibble and bit 12; for example, 0x4BA01477 masked gives 0x0BA00477, which
        /// equals ARM_DAP_ID.
        /// </summary>
        public const uint ARM_DAP_MASK = 0x0FFFEFFF;

        public const uint PRIVONO5LP_DEVICE = 0x2E100069;
        public const uint ARM_CM0_ID = 0x0BB11477;
        public const uint ARM_CM0P_ID = 0x0BC11477;

        public const uint PSOCLP_DEVICE_MASK = 0xFFF00FFF;
        /// <summary>
        /// Keeps bits 0-11 and 20-27; for example, 0x3E100069 masked gives 0x0E100069, which
        /// matches PRIVONO5_DEVICE.
        /// </summary>
        public const uint PRIVONO_DEVICE_MASK = 0x0FF00FFF;

        public const uint PRIVONO3_DEVICE = 0x0E000069;
        public const uint PRIVONO5_DEVICE = 0x0E100069;
        public const uint PRIVONO4AS12_MASK = 0xFF00FFFF;
        public const uint PRIVONO4AS1_ORIGINAL = 0x190011A9;
        public const uint PRIVONO4AS2_ORIGINAL = 0x1B0011AB;
        
        /// <summary>
        /// Instruction register length given to each JTAG target created below.
        /// </summary>
        private const int IR_SIZE = 4;

        /// <summary>
        /// PrivoNo 3 and 5 match after masking, the DAP matches under its own mask, and the two
        /// Cortex-M0 IDs must match exactly.
        /// </summary>
        public static bool IsKnownDevice(uint siliconID)
        {
            switch (siliconID & PRIVONO_DEVICE_MASK)
            {
                case PRIVONO3_DEVICE:
                case PRIVONO5_DEVICE:
                    return true;
                default:
                    break;
            }
            // ARM_DAP_ID is masked here as well, which leaves it unchanged, so this test agrees
            // with the unmasked comparison in the factories.
            if ((siliconID & ARM_DAP_MASK) == (ARM_DAP_ID & ARM_DAP_MASK) ||
                (siliconID == ARM_CM0_ID) ||
                (siliconID == ARM_CM0P_ID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the PrivoNo 3, PrivoNo 5 and DAP patterns are checked here, so the ARM_CM0_ID and
        /// ARM_CM0P_ID values that IsKnownDevice accepts yield null from this method.
        /// </summary>
        public static ICyJtagTarget GetJtagTargetInstance(ICyJtagChannel channel, uint jtagID)
        {
            ICyJtagTarget rv = null;

            if ((jtagID & PRIVONO_DEVICE_MASK) == PRIVONO3_DEVICE)
            {
                rv = new CyUnsupportedJtagTarget(channel, resource.PrivoNo3DeviceName, jtagID, IR_SIZE);
            }
            else if((jtagID & PRIVONO_DEVICE_MASK) == PRIVONO5_DEVICE)
            {
                rv = new CyUnsupportedJtagTarget(channel, resource.PrivoNo5DeviceName, jtagID, IR_SIZE);
            }
            else if ((jtagID & ARM_DAP_MASK) == ARM_DAP_ID)
            {
                rv = new CyUnsupportedJtagTarget(channel, resource.ARMDAPName, jtagID, IR_SIZE);
            }

            return rv;
        }

        /// <summary>
        /// Checks the same patterns as IsKnownDevice, in this order: masked PrivoNo 3 and 5, the
        /// masked DAP, then exact ARM_CM0_ID and ARM_CM0P_ID; any other ID returns null.
        /// </summary>
        public static ICySwdTarget GetSwdTargetInstance(ICySwdChannel channel, uint swdID)
        {
            ICySwdTarget rv = null;

            if ((swdID & PRIVONO_DEVICE_MASK) == PRIVONO3_DEVICE)
            {
                rv = new CyUnsupportedSwdTarget(channel, resource.PrivoNo3DeviceName, swdID);
            }
            else if ((swdID & PRIVONO_DEVICE_MASK) == PRIVONO5_DEVICE)
            {
                rv = new CyUnsupportedSwdTarget(channel, resource.PrivoNo5DeviceName, swdID);
            }
            else if ((swdID & ARM_DAP_MASK) == ARM_DAP_ID)
            {
                rv = new CyUnsupportedSwdTarget(channel, resource.ARMDAPName, swdID);
            }
            else if (swdID == ARM_CM0_ID)
            {
                rv = new CyUnsupportedSwdTarget(channel, resource.CM0DeviceName, swdID);
            }
            else if (swdID == ARM_CM0P_ID)
            {
                rv = new CyUnsupportedSwdTarget(channel, resource.CM0PDeviceName, swdID);
            }

            return rv;
        }
    }
}
