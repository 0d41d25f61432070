/*
 * Holds the Undefined, Yes or No answer of a variable-price dialog, and raises a State change
 * notification on every assignment.
 */
namespace GarnoFen.Messages
{
    public class VariablePriceMessage : BaseMessage
    {
        public enum DialogState
        {
            Undefined,
            Yes,
            No
        }

        /// <summary>
        /// 0 maps to Undefined, the first enum member.
        /// </summary>
        private DialogState _state = 0;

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
