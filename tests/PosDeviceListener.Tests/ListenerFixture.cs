using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PosDeviceListener.Tests
{
    /// <summary>
    /// Startet den gebauten Listener (mono PosDeviceListener.exe, fester Port 8005) und beendet ihn wieder.
    /// </summary>
    public sealed class ListenerFixture : IDisposable
    {
        public const string Url = "http://127.0.0.1:8005/";
        private Process _listener;

        public ListenerFixture()
        {
            Start();
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        private void Start()
        {
            // die RKSV-Signaturkarte (Software) steckt: eine Kartendatei je Lauf, über Neustarts hinweg
            if (Environment.GetEnvironmentVariable("RKSV_CARD") == null)
                Environment.SetEnvironmentVariable("RKSV_CARD", Path.Combine(Tools.TempDirectory(), "rksv-card.txt"));
            _listener = Tools.Mono("PosDeviceListener.exe");
            _listener.OutputDataReceived += (s, e) => { };
            _listener.ErrorDataReceived += (s, e) => { };
            _listener.BeginOutputReadLine();
            _listener.BeginErrorReadLine();
            var until = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect("127.0.0.1", 8005);
                        return;
                    }
                }
                catch (SocketException) when (DateTime.UtcNow < until && !_listener.HasExited)
                {
                    Thread.Sleep(200);
                }
            }
        }

        private void Stop()
        {
            Tools.Kill(_listener);
        }

        public void Dispose()
        {
            Stop();
        }

        public static string Get(string route) => Send("GET", route, null);

        public static string Post(string route, object body) =>
            Send("POST", route, body as string ?? Newtonsoft.Json.JsonConvert.SerializeObject(body));

        public static JObject PostJson(string route, object body) => JObject.Parse(Post(route, body));

        private static string Send(string method, string route, string body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return method == "GET" ? client.DownloadString(Url + route) : client.UploadString(Url + route, body);
        }
    }

    [CollectionDefinition("listener")]
    public class ListenerCollection : ICollectionFixture<ListenerFixture>
    {
    }

    /// <summary>
    /// ZVT-Terminal-Stand-in (stubs/ZvtTerminal), Höchstbetrag 50,00 EUR: mit TLS ("--tls"), über TCP ("") oder an einer
    /// seriellen Leitung ("--serial", ein pty).
    /// </summary>
    internal sealed class Terminal : IDisposable
    {
        private readonly Process _process;
        private readonly string _address;
        public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();

        public Terminal(string mode = "--tls")
        {
            _process = Tools.Mono("ZvtTerminal.exe", "--port", "0", mode, "--max-amount", "5000");
            var first = _process.StandardOutput.ReadLine() ?? "";
            var match = Regex.Match(first, @"listening on (\S+)");
            if (!match.Success)
            {
                Tools.Kill(_process);
                throw new InvalidOperationException("ZvtTerminal did not start: " + first);
            }
            _address = match.Groups[1].Value;
            System.Threading.Tasks.Task.Run(() =>
            {
                string line;
                while ((line = _process.StandardOutput.ReadLine()) != null)
                    Output.Enqueue(line);
            });
        }

        /// <summary>EcContainer für dieses Terminal: Netzwerk-ZVT an 127.0.0.1:Port oder die serielle Leitung.</summary>
        public object Container(int cents) =>
            _address.StartsWith("/")
                ? (object)new { PaymentSum = cents, NetworkZvt = false, Port = _address, BaudRate = 9600, StopBits = "2" }
                : new { PaymentSum = cents, NetworkZvt = true, ZvtIpAddress = "127.0.0.1", ZvtNetworkPort = int.Parse(_address.Split(':')[1]) };

        public void Dispose()
        {
            Tools.Kill(_process);
        }
    }

    internal static class Tools
    {
        public static string BaseDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public static Process Mono(string exe, params string[] args) =>
            Start("mono", "\"" + Path.Combine(BaseDirectory, exe) + "\" " + string.Join(" ", args));

        public static Process Start(string fileName, string arguments)
        {
            return Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = BaseDirectory
            });
        }

        public static void Kill(Process process)
        {
            if (process == null)
                return;
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(10000);
            }
            process.Dispose();
        }

        public static string TempDirectory()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pdl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < until)
                Thread.Sleep(200);
        }
    }
}
