/*
 * Holds an arbitration option and a message ID in readonly fields, set once by the constructor.
 */
namespace NorleNo.Common.Base
{
    public class CyMessageArbitrationArg
    {
        public readonly CyMessageArbitrationOption Option;
        public readonly string MessageID;

        public CyMessageArbitrationArg(CyMessageArbitrationOption option, string messageID)
        {
            this.Option = option;
            this.MessageID = messageID;
        }
    }
}
