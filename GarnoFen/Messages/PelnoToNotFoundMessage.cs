namespace GarnoFen.Messages
{
    public class PelnoToNotFoundMessage : BaseMessage
    {
        public PelnoToNotFoundMessage(string messageText)
        {
            MessageName = "RksvSecureChipNotFound";
            Payload = messageText;
            MessageId = 1120;
        }
    }
}
