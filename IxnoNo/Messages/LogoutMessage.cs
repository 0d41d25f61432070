using IxnoNo.Converters;
using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class LogoutMessage : BaseMessage
    {
        /// <summary>
        /// The default message constructor. MessageName and Id are fix and the user is wrapped in payload
        /// </summary>
        public LogoutMessage()
        {
            MessageName = "UserLogout";
            MessageId = 10;
            // The payload is a new empty User, so handlers that read it as a User never get null.
            Payload = new User();
        }
    }
}
