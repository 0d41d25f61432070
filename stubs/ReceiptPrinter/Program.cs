// Stand-in für einen Bondrucker (Netzwerkdrucker mit rohem JetDirect-Socket, z. B. Port 9100).
// Kein echtes Gerät: nimmt TCP-Verbindungen auf 127.0.0.1:<port> an und hängt jedes empfangene Byte
// unverändert an <ausgabedatei> an (eine Verbindung = ein Druckauftrag, nacheinander).
// Aufruf: mono ReceiptPrinter.exe <port> <ausgabedatei>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ReceiptPrinter
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Aufruf: ReceiptPrinter <port> <ausgabedatei>");
                return 2;
            }
            var port = Int32.Parse(args[0]);
            var outFile = Path.GetFullPath(args[1]);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Bondrucker-Stand-in lauscht auf " + listener.LocalEndpoint + ", schreibt nach " + outFile);

            var buffer = new byte[4096];
            while (true)
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                using (var file = new FileStream(outFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    long total = 0;
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, read);
                        total += read;
                    }
                    file.Flush();
                    Console.WriteLine("Auftrag empfangen: " + total + " Bytes");
                }
            }
        }
    }
}
