/*
 * Holds a supplement dialog's Undefined, Yes or No answer, starting at Undefined; setting State
 * raises its change notification.
 */
namespace GarnoFen.Messages
{
    public class SupplementMessage : BaseMessage
    {
        public enum DialogState
        {
            Undefined,
            Yes,
            No
        }

        public DialogState _state = 0;

        public DialogState State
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
