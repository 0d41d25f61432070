using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace BlitzTcpLpMapper.Tests
{
    // Der Job von BlitzTcpLpMapper: Rohdaten auf dem TCP-Port → lp → CUPS-Rohwarteschlange → Bondrucker (hier der Stand-in).
    public class PrintBridgeTests
    {
        // CodeBase statt Location: xunit kopiert die Test-DLL in ein Schattenverzeichnis.
        static readonly string BinDir = Path.GetDirectoryName(new Uri(typeof(PrintBridgeTests).Assembly.CodeBase).LocalPath);

        [Fact]
        public void TwoJobsOneAfterTheOther_ArriveByteForByte()
        {
            var printerPort = FreePort();
            var mapperPort = FreePort();
            var queue = "kasse_bridge_" + mapperPort;
            var outFile = Path.Combine(Path.GetTempPath(), queue + ".out");
            File.Delete(outFile);

            var job1 = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray(); // alle Bytewerte, mehr als ein 1k-Block
            var job2 = new byte[] { 0x1B, 0x40, (byte)'B', (byte)'o', (byte)'n', 0x00, 0x0D, 0x0A, 0x1D, 0x56, 0x00 };

            Process printer = null, mapper = null;
            try
            {
                printer = StartMono("ReceiptPrinter.exe", printerPort + " \"" + outFile + "\"", "lauscht auf");
                Assert.Equal(0, Run("sh", "\"" + Path.Combine(BinDir, "cups-queue.sh") + "\" " + queue + " " + printerPort));
                mapper = StartMono("BlitzTcpLpMapper.exe", "printer=" + queue + " port=" + mapperPort, "Server is listening");

                Send(mapperPort, job1);
                Reset(mapperPort); // ein Client, der die Verbindung abbricht, hält die Brücke nicht an
                Send(mapperPort, job2);

                var expected = job1.Concat(job2).ToArray();
                var deadline = DateTime.UtcNow.AddSeconds(60);
                while (Length(outFile) < expected.Length && DateTime.UtcNow < deadline)
                    Thread.Sleep(200);
                Thread.Sleep(500); // nichts Überzähliges hinterher
                Assert.Equal(expected, File.ReadAllBytes(outFile));
            }
            finally
            {
                foreach (var p in new[] { mapper, printer })
                    if (p != null && !p.HasExited) p.Kill();
                Run("lpadmin", "-x " + queue);
                File.Delete(outFile);
            }
        }

        static void Send(int port, byte[] data)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            using (var stream = client.GetStream())
                stream.Write(data, 0, data.Length);
        }

        static void Reset(int port)
        {
            using (var client = new TcpClient("127.0.0.1", port) { LingerState = new LingerOption(true, 0) })
                client.Client.Close();
        }

        static long Length(string file) => File.Exists(file) ? new FileInfo(file).Length : 0;

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Startet ein Programm unter Mono und wartet, bis es die Zeile 'ready' ausgibt.
        static Process StartMono(string exe, string args, string ready)
        {
            var p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, exe) + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                WorkingDirectory = BinDir
            });
            string line;
            while ((line = p.StandardOutput.ReadLine()) != null && !line.Contains(ready)) { }
            if (line == null)
                Assert.Fail(exe + " ist nicht bereit: " + p.StandardError.ReadToEnd());
            return p;
        }

        static int Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
                return p.WaitForExit(30000) ? p.ExitCode : -1;
        }
    }
}
