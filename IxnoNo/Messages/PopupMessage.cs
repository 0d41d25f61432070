using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class PopupMessage : BaseMessage
    {
        public PopupMessage()
        {
        }

        /// <summary>
        ///     constructor with dialog message
        /// </summary>
        /// <param name="message">the popup dialog message</param>
        public PopupMessage(string message)
        {
            Payload = message;
        }
    }
}
