/*
 * Dialog message with a result State and a Type string; each setter stores the value and then
 * raises change notification under the property's name. Success and Positive are aliases of Yes,
 * so they compare equal to it.
 */
namespace IxnoNo.Messages
{
    public class DialogMessage : BaseMessage
    {
        public enum DialogState
        {
            Undefined,
            Yes,
            No,
            Success = Yes,
            Positive = Yes
        }

        private DialogState _state;

        private string _type;

        public DialogState State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged("State");
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }
    }
}
