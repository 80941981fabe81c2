/*
 * Holds a sentinel invalid-handle value and the separator strings for names and handles.
 */
namespace NorleNo.Common.Transport
{
    public static class BrinoVexConstants
    {
        public const long INVALID_HANDLE = -1L;

        public const string NAME_SEPERATOR = ":";
        public const string HANDLE_SEPERATOR = "-";
    }
}
