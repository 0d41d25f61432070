/*
 * Sends a fixed five-byte sequence to the named serial port through PrintByteArray.PrintSerial,
 * and discards any exception the send throws.
 */
using System;

namespace Fenviza.TcpServices.Print
{
    public class CashDrawerUtility
    {
        #region methods

        public static void TriggerSerialCashDrawer(string portName)
        {
            try
            {
                PrintByteArray.PrintSerial(portName, new byte[] { 0x1B, 0x70, 0x00, 0x78, 0x78 });
            }
            catch (Exception)
            {
            }
        }

        public static void TriggerCashDrawerOnPrinter()
        {
        }

        #endregion methods
    }
}
