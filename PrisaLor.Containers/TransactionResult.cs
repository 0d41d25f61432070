/*
 * Outcome of a TSE transaction: its log time, serial number, signature counter and value,
 * transaction id, an integer result code and a sync expiration date.
 */
namespace PrisaLor.Containers
{
    public class TransactionResult
    {
        public long LogTime { get; set; }
        public string SerialNumber { get; set; }
        public int SignatureCounter { get; set; }
        public string SignatureValue { get; set; }
        public int TransactionId { get; set; }
        public int Result { get; set; }
        public long SyncExpirationDate { get; set; }
    }
}
