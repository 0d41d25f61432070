/*
 * Builds a close-window message whose payload is the given window name string.
 */
namespace IxnoNo.Messages
{
    public class CloseWindowMessage : BaseMessage
    {
        public CloseWindowMessage(string windowName)
        {
            MessageName = "CloseWindowMessage";
            Payload = windowName;
            MessageId = 120;
        }
    }
}
