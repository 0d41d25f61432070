namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class MultiplePluMessage : BaseMessage
    {
    }
}
