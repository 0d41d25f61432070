/*
 * Collects the outcome of one card-terminal payment: terminal, receipt, sequence and trace
 * numbers, a success flag, card type and contract data, and printable receipt text.
 */
namespace IxnoNo.Wrappers.Ecr
{
    public class EcrZvtResponseWrapper
    {
        public long TerminalReceiptId { get; set; }
        public long TerminalId { get; set; }
        public long TransactionId { get; set; }
        public bool Success { get; set; }
        public long SequenceNumber { get; set; }
        public long TraceNumber { get; set; }
        /// <summary>
        /// Exception and PrintableBlob start as empty strings rather than null, so a result that
        /// never sets them can still be printed or appended to without a null check.
        /// </summary>
        public string Exception { get; set; } = string.Empty;
        public string PrintableBlob { get; set; } = string.Empty;
        public int CardTypeId { get; set; }
        public string CardTypeName { get; set; }
        public int PaymentType { get; set; }
        public string CreditCardContractNumber { get; set; }
        public string CreditCardAdditional { get; set; }
        public long Id { get; set; }
        public long RegisterReceiptId { get; set; }
        public int EcrType { get; set; }
    }
}
