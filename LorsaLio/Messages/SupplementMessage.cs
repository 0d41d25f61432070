/*
 * Holds a three-way dialog answer that raises a change notification whenever it is set through the
 * property.
 */
namespace LorsaLio.Messages
{
    public class SupplementMessage : BaseMessage
    {
        public enum DialogState
        {
            Undefined,
            Yes,
            No
        }

        public SupplementMessage()
        {
        }

        /// <summary>
        /// Being public, this field can be written directly, which skips the notification.
        /// </summary>
        public DialogState _state;

        public DialogState State
        {
            get { return _state; }
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }
    }
}
