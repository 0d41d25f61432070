/*
 * Carries the Product that a supplement dialog is about, along with the user's answer.
 */
using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    public class SupplementMessage : BaseMessage
    {
        public Product Product { get; set; }

        public enum DialogState
        {
            Undefined,
            Yes,
            No
        }

        private DialogState _state;

        /// <summary>
        /// The new keyword hides the base State, so code that reads the message as BaseMessage sees
        /// the base value and not this one.
        /// </summary>
        public new DialogState State
        {
            get => _state;
            set
            {
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public SupplementMessage()
        {
        }

        public SupplementMessage(Product product)
        {
            Product = product;
        }
    }
}
