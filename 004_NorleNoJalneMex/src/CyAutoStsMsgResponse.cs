/*
 * Answers to a status message, numbered from NONE (0) to USER_NOT_PROMPTED (8).
 */
namespace NorleNo.JalneMex
{
    public enum CyAutoStsMsgResponse
    {
        NONE,
        OK,
        CANCEL,
        YES,
        NO,
        RETRY,
        NOT_VALID,
        NOT_DISPLAYED,
        USER_NOT_PROMPTED
    }
}
