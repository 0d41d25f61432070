using IxnoNo.Converters;
using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class LoginMessage : BaseMessage
    {
        /// <summary>
        /// The default message constructor. MessageName and Id are fix and the user is wrapped in payload
        /// </summary>
        /// <param name="newUser">The user who just logged in</param>
        public LoginMessage(User newUser)
        {
            // These fixed values tell login apart from logout, which uses "UserLogout" and 10.
            MessageName = "UserLogin";
            MessageId = 15;
            Payload = newUser;
        }
    }
}
