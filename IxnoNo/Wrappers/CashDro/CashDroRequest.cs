/*
 * Plain data holder for one request: login credentials, point-of-sale user and terminal ids, a
 * local IP, a transaction id and an integer amount.
 */
namespace IxnoNo.Wrappers.CashDro
{
    public class CashDroRequest
    {
        public string User { get; set; }
        public string Password { get; set; }
        public string PosUser { get; set; }
        public string PosTerminalId { get; set; }
        public string LocalIp { get; set; }
        public int TransactionId { get; set; }
        public int Amount { get; set; }
    }
}
