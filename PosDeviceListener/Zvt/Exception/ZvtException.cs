/*
 * Exception type for ZVT errors, carrying a code and a message.
 */
namespace PosDeviceListener.Zvt.Exception
{
    public class ZvtException: System.Exception
    {
        private int ExceptionCode { get; set; }
        private string ExceptionMessage { get; set; }

        public ZvtException(int code = 0, string message = "")
        {
        }
    }
}
