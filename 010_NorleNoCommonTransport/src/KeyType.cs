/*
 * Byte-sized bit flags that combine with bitwise OR. For example, ENCRYPTION_INFORMATION |
 * SIGNITURE_KEY gives 0x05, and NONE is zero.
 */
using System;

namespace NorleNo.Common.Transport
{
    [Flags]
    public enum KeyType : byte
    {
        NONE = 0x00,
        ENCRYPTION_INFORMATION = 0x01,
        IDENTITY_INFORMATION = 0x02,
        SIGNITURE_KEY = 0x04

    }
}
