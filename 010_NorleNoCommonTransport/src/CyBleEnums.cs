/*
 * Declares the enumerations used across the transport code: BLE response codes, command
 * categories, characteristic property and role flags, scan and filter policies, security-related
 * values, and USB pipe, SPI mode, power, device id and JTAG state values.
 */
using NorleNo.Common.Transport.Settings;
using System;

namespace NorleNo.Common.Transport
{
    public enum CyBleUpdateConnectionParameterRsp : ushort
    {
        ACCEPTED = 0x0000,
        REJECTED = 0x0001
    }

    /// <summary>
    /// Members take implicit values 0 to 3 in declaration order. Packets use this value to tag
    /// which protocol area a command or event belongs to.
    /// </summary>
    public enum CyBleCommandCategory
    {
        GAP,
        GATT,
        GENERAL,
        L2CAP,
    }

    [Flags]
    public enum CyCharacteristicPropertiesFlag : byte
    {
        NONE = 0x00,
        BROADCAST = 1 << 0,
        READ = 1 << 1,
        WRITE_WITHOUT_RESPONSE = 1 << 2,
        WRITE = 1 << 3,
        NOTIFY = 1 << 4,
        INDICATE = 1 << 5,
        AUTHENTICATED_SIGNED_WRITES = 1 << 6,
        EXTENDED_PROPERTIES = 1 << 7,
    }

    public enum CyDataEncoding
    {
        MSB,
        LSB,
    }

    public enum CyPasskeyResponseStatus : byte
    {
        ACCEPTED                        = 0x00,
        REJECTED                        = 0x01
    }

    public enum CyDeviceIoCapabilities : byte
    {
        DISPLAY_ONLY                   = 0x00,
        DISPLAY_YES_NO                 = 0x01,
        KEYBOARD_ONLY                  = 0x02,
        NO_INPUT_NO_OUTPUT             = 0x03,
        KEYBOARD_DISPLAY               = 0x04
    }

    public enum CyScanType : byte
    {
        PASSIVE_SCAN                   = 0x00,
        ACTIVE_SCAN                    = 0x01
    }

    public enum CyScanProcedureType : byte
    {
        /// <summary>
        /// There is no zero member, so default(CyScanProcedureType) is not one of the named values.
        /// </summary>
        LIMITED_DISCOVERY_PROCEDURE    = 0x01,
        GENERAL_DISCOVERY_PROCEDURE    = 0x02
    }

    public enum CyScanFilterPolicy  : byte
    {
        ACCEPT_ALL_ADV_PACKETS          = 0x00,
        ONLY_ACCEPT_ADV_PACKETS_FROM_WHITE_LIST = 0x01
    }

    public enum CyInitiatorFilterPolicy : byte
    {
        USE_PEER_DEVICE_ADDRESS         = 0x00,
        USE_WHITELIST                   = 0x01
    }

    public enum CyDuplicateFilterPolicy : byte
    {
        DISABLE_DUPLICATE_FILTERING     = 0x00,
        ENABLE_DUPLICATE_FILTERING      = 0x01
    }

    public enum CyUsbPipe
    {
        CONTROL      = 0x00,
        INTERRUPT    = 0x01,
        BULK         = 0x02,
        ISOCHRONOUS  = 0x03
    }

    public enum BrinoVexPowered
    {
        POWERED,
        UNPOWERED,
        INDETERMINANT
    }

    [Flags]
    public enum CyBleGapRolls : byte
    {
        UNKNOWN                         = 0x00,
        GAP_CENTRAL                     = 0x01,
        GAP_PERIPHERAL                  = 0x02,
        GAP_OBSERVER                    = 0x04,
        GAP_BROADCASTER                 = 0x08,
    }

    [Flags]
    public enum CyGattRolesFlags : byte
    {
        NONE = 0x00,
        GATT_CLIENT = 0x01,
        GATT_SERVER = 0x02
    }

    public enum CySpiMode
    {
        MODE_00,
        MODE_01,
        MODE_10,
        MODE_11,
    }

    /// <summary>
    /// UNKNOWN is zero, so a default-initialized value reads as an unknown device.
    /// </summary>
    public enum CyBleDeviceId : uint
    {
        UNKNOWN                         = 0,
        BLE_DONGLE_V1                   = 1,
        BLE_DONGLE_V2                   = 2,
    }

    /// <summary>
    /// Values are implicit, counting from TEST_LOGIC_RESET at 0 through UPDATE_IR at 15, with
    /// UNKNOWN last at 16. Inserting a member shifts every later value.
    /// </summary>
    public enum CyJtagState 
    { 
        TEST_LOGIC_RESET,
        RUN_TEST_IDLE,
        SELECT_DR_SCAN,
        CAPTURE_DR,
        SHIFT_DR,
        EXIT_DR,
        PAUSE_DR,
        EXIT2_DR,
        UPDATE_DR,
        SELECT_IR_SCAN,
        CAPTURE_IR,
        SHIFT_IR,
        EXIT_IR,
        PAUSE_IR,
        EXIT2_IR,
        UPDATE_IR,
        UNKNOWN
    }
}
