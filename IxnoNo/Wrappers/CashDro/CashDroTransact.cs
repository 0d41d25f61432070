/*
 * Holds the local IP, the credentials and the integer operation id needed to address one
 * operation.
 */
namespace IxnoNo.Wrappers.CashDro
{
    public class CashDroTransact
    {
        public string LocalIp { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public int OperationId { get; set; }
    }
}
