// Stand-in für eine Anzeige am Netzwerk: Kundenanzeige (TcpCustomerDisplay, auch hinter einer rohen CUPS-Warteschlange)
// und Bestellstatus-Anzeige (TcpOrdersMonitor). Kein echtes Gerät: nimmt auf 127.0.0.1 an jedem genannten Port
// Verbindungen an; was eine Verbindung bringt, ist eine Anzeige. Sie wird als eine Zeile "<port> <text>" an
// <ausgabedatei> angehängt: der Text wie die Anzeige ihn zeigt (Codepage 850), Steuerzeichen weggelassen.
// Aufruf: mono CustomerDisplay.exe <ausgabedatei> <port> [<port> ...]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CustomerDisplay
{
    static class Program
    {
        private static readonly object FileLock = new object();

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Aufruf: CustomerDisplay <ausgabedatei> <port> [<port> ...]");
                return 2;
            }
            var outFile = Path.GetFullPath(args[0]);
            var threads = args.Skip(1).Select(port => new Thread(() => Listen(int.Parse(port), outFile))).ToList();
            threads.ForEach(t => t.Start());
            Console.WriteLine("Anzeige-Stand-in lauscht auf 127.0.0.1:" + string.Join(",", args.Skip(1)) + ", schreibt nach " + outFile);
            threads.ForEach(t => t.Join());
            return 0;
        }

        private static void Listen(int port, string outFile)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    var text = new string(Encoding.GetEncoding(850).GetString(memory.ToArray()).Where(c => !char.IsControl(c)).ToArray());
                    lock (FileLock)
                        File.AppendAllText(outFile, port + " " + text + "\n");
                }
            }
        }
    }
}
