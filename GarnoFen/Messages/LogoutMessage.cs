/*
 * Builds a logout message whose payload is a freshly constructed, empty User.
 */
using IxnoNo;

namespace GarnoFen.Messages
{
    public class LogoutMessage : BaseMessage
    {
        public LogoutMessage()
        {
            MessageName = "UserLogout";
            MessageId = 10;
            Payload = new User();
        }
    }
}
