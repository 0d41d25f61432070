/*
 * Sends a fixed five-byte command to the named serial port. It uses a Unix-style byte writer on
 * Unix, macOS or platform value 128, and a serial writer on every other platform. Any exception is
 * caught and discarded, so callers get no success or failure signal.
 */
namespace PosDeviceListener.TcpServices.Print
{
    public static class CashDrawerUtility
    {
        public static void TriggerSerialCashDrawer(string portName)
        {
            try
            {

                var opsys = System.Environment.OSVersion.Platform;
                switch (opsys)
                {
                    case System.PlatformID.Unix:
                    case System.PlatformID.MacOSX:
                    case (System.PlatformID)128:
                        PrintByteCollectionLinux.Print(portName, new byte[] { 27, 112, 0, 120, 120 });
                        break;
                    default:
                        PrintByteArray.PrintSerial(portName, new byte[] { 27, 112, 0, 120, 120 });
                        break;
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static void TriggerCashDrawerOnPrinter()
        {
        }
    }
}
