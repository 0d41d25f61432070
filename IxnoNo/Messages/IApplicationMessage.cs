namespace IxnoNo.Messages
{
    /// <summary>
    /// The type representing any application message
    /// </summary>
    public interface IApplicationMessage
    {
        /// <summary>
        /// Payload of the message
        /// </summary>
        object Payload { get; set; }

        /// <summary>
        /// Is the payload handled or not
        /// </summary>
        bool Handled { get; set; }

        /// <summary>
        /// Sets what the user selected for yes no dialogs or future dialogs with selections
        /// </summary>
        DialogState State { get; set; }
    }
}
