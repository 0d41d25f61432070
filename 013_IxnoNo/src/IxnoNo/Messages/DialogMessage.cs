namespace IxnoNo.Messages
{
    /// <summary>
    /// A message that opens a dialog and carries the user's answer back
    /// </summary>
    public class DialogMessage : BaseMessage
    {
        /// <summary>
        /// Answer of the dialog; Success and Positive are other names of Yes
        /// </summary>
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

        public new DialogState State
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
