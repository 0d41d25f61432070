using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PosDeviceListener.TcpServices.Print
{
    /// <summary>
    /// Ausgabe unter Linux: Drucker über CUPS (lp -o raw), serielle Schnittstellen als Gerätedatei.
    /// </summary>
    public static class PrintByteCollectionLinux
    {
        /// <summary>
        /// Schreibt die Bytes an eine serielle Schnittstelle (z.B. /dev/ttyS0 oder ttyUSB0).
        /// </summary>
        public static void Print(string portName, byte[] bytes)
        {
            var path = portName.StartsWith("/") ? portName : "/dev/" + portName;
            using (var port = new FileStream(path, FileMode.Open, FileAccess.Write))
                port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Schickt die Bytes unverändert an einen CUPS-Drucker; "@SysDefault" ist der Standarddrucker.
        /// </summary>
        public static void PrintRaw(string printerName, byte[] bytes, string docName)
        {
            var arguments = "-o raw -t " + Quote(docName);
            if (printerName != "@SysDefault")
                arguments += " -d " + Quote(printerName);

            var output = Run("lp", arguments, bytes, out var exitCode);
            if (exitCode != 0)
                throw new IOException("lp " + arguments + ": " + output);
        }

        /// <summary>
        /// Namen der CUPS-Drucker (lpstat -e).
        /// </summary>
        public static List<string> GetPrinterNames()
        {
            var output = Run("lpstat", "-e", null, out var exitCode);
            return exitCode != 0
                ? new List<string>()
                : output.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }

        private static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Run(string fileName, string arguments, byte[] input, out int exitCode)
        {
            var info = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                if (input != null)
                    process.StandardInput.BaseStream.Write(input, 0, input.Length);
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                exitCode = process.ExitCode;
                return output + error.Result;
            }
        }
    }
}
