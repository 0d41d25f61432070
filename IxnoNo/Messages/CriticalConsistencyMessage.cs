namespace IxnoNo.Messages
{
    /// <summary>
    /// Tells the view that products ran short of stock (critical consistency) after the login
    /// </summary>
    public class CriticalConsistencyMessage : BaseMessage
    {
        public CriticalConsistencyMessage()
        {
            MessageName = "CriticalConsistencyMessage";
        }
    }
}
