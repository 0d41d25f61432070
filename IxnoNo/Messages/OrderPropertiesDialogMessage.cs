using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class OrderPropertiesDialogMessage : BaseMessage
    {
        public enum DialogState
        {
            Undefined,
            Yes,
            No
        }

        private DialogState _state;

        public new DialogState State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }
    }
}
