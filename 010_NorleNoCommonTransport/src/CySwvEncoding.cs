/*
 * Names two SWV encodings, Manchester and UART NRZI, with implicit values 0 and 1.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public enum CySwvEncoding
    {
        MANCHESTER,
        UART_NRZI
    }
}
