using System.ComponentModel;

namespace IxnoNo.Messages
{
    /// <summary>
    /// The base of every application message: name, id, time and payload, observable by the dialogs
    /// </summary>
    public abstract class BaseMessage : IApplicationMessage, INotifyPropertyChanged
    {
        private DialogState _state;
        private bool _handled;

        public event PropertyChangedEventHandler PropertyChanged;

        public int MessageId { get; set; }

        public string MessageName { get; set; }

        /// <summary>
        /// Creation time in milliseconds since 1970
        /// </summary>
        public long MessageTime { get; set; }

        /// <summary>
        /// Payload of the message (a user, a text, a reversal type ...); receivers read its members directly
        /// </summary>
        public dynamic Payload { get; set; }

        public bool Handled
        {
            get => _handled;
            set
            {
                _handled = value;
                RaisePropertyChanged(nameof(Handled));
            }
        }

        public DialogState State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
