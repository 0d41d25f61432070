using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class InvoiceLookupMessage : BaseMessage
    {
        /// <summary>
        /// Constructor with receipt/invoice id
        /// </summary>
        /// <param name="receiptId">receipt/invoice id</param>
        public InvoiceLookupMessage(string receiptId)
        {
            // The payload is the receipt id string itself. MessageName and MessageId are not set
            // here.
            Payload = receiptId;
        }
    }
}
