/*
 * Input for one TSE transaction: the process data text, the client id, an integer transaction id
 * and a long date.
 */
namespace PrisaLor.Containers
{
    public class TseTransactionRequest
    {
        public string ProcessData { get; set; }
        public string ClientId { get; set; }
        public int TransactionId { get; set; }
        public long TransactionDate { get; set; }
    }
}
