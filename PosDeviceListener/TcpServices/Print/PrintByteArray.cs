using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using PosDeviceListener.Utilities;

namespace PosDeviceListener.TcpServices.Print
{
    /// <summary>
    /// Rohdruck über den Windows-Spooler (RAW) und serielle Ausgabe; unter Linux an PrintByteCollectionLinux.
    /// </summary>
    public static class PrintByteArray
    {
        public static void Print(string printerName, byte[] bytes, string docName)
        {
            if (SystemUtility.RunningOnLinux())
            {
                PrintByteCollectionLinux.PrintRaw(printerName, bytes, docName);
                return;
            }

            if (!OpenPrinter(printerName, out var printer, IntPtr.Zero))
                throw new InvalidOperationException("Drucker nicht gefunden: " + printerName);
            var buffer = Marshal.AllocCoTaskMem(bytes.Length);
            try
            {
                Marshal.Copy(bytes, 0, buffer, bytes.Length);
                var info = new DocInfo { DocName = docName, DataType = "RAW" };
                if (StartDocPrinter(printer, 1, info))
                {
                    StartPagePrinter(printer);
                    WritePrinter(printer, buffer, bytes.Length, out _);
                    EndPagePrinter(printer);
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
                ClosePrinter(printer);
            }
        }

        public static void PrintSerial(string portName, byte[] bytes)
        {
            using (var port = new SerialPort(portName))
            {
                port.Open();
                port.Write(bytes, 0, bytes.Length);
            }
        }

        #region winspool

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo
        {
            public string DocName;
            public string OutputFile;
            public string DataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, IntPtr bytes, int count, out int written);

        #endregion
    }
}
