using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class RksvSecureChipNotFoundMessage : BaseMessage
    {
        /// <summary>
        /// The default message constructor
        /// </summary>
        /// <param name="messageText">The error message of the crypter</param>
        public RksvSecureChipNotFoundMessage(string messageText)
        {
            MessageName = "RksvSecureChipNotFound";
            Payload = messageText;
            MessageId = 1120;
        }
    }
}
