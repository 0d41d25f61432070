/*
 * Reports a missing RKSV secure chip under ID 1120, carrying the caller's text as Payload.
 */
namespace GarnoFen.Messages
{
    public class RksvSecureChipNotFoundMessage : BaseMessage
    {
        public RksvSecureChipNotFoundMessage(string messageText)
        {
            MessageName = "RksvSecureChipNotFound";
            Payload = messageText;
            MessageId = 1120;
        }
    }
}
