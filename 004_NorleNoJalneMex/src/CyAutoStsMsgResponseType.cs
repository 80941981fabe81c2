/*
 * Response kinds a status message allows, numbered from OK (0) to NOT_VALID (6).
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoStsMsgResponseType
    {
        OK,
        OK_CANCEL,
        YES_NO,
        YES_NO_CANCEL,
        RETRY_CANCEL,
        NO_DISPLAY,
        NOT_VALID
    }
}
