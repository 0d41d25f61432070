/*
 * Holds a status reply as an integer code plus a string payload.
 */
namespace IxnoNo.Wrappers.CashDro
{
    public class CashDroStatusResponse
    {
        public int Code { get; set; }
        public string Data { get; set; }
    }
}
