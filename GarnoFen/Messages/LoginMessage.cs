/*
 * Packs the given User into a login message with a fixed name and id.
 */
using IxnoNo;

namespace GarnoFen.Messages
{
    public class LoginMessage : BaseMessage
    {
        public LoginMessage(User newUser)
        {
            MessageName = "UserLogin";
            MessageId = 15;
            Payload = newUser;
        }
    }
}
