namespace IxnoNo.Messages
{
    /// <summary>
    /// Asks the view to close the window of the given name
    /// </summary>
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
