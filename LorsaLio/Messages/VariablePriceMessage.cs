/*
 * Holds a three-way dialog answer and raises a change notification whenever it is set.
 */
namespace LorsaLio.Messages
{
    public class VariablePriceMessage : BaseMessage
    {
        public enum DialogState
        {
            Undefined,
            Yes,
            No
        }

        public VariablePriceMessage()
        { }
        /// <summary>
        /// Starts as Undefined, the enum's first value, until a state is assigned.
        /// </summary>
        private DialogState _state;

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
