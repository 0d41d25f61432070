using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxnoNo;
using LorsaLio.Tests;
using MySql.Data.MySqlClient;

namespace PrisaLor.Tests
{
    /// <summary>
    /// The started server as its user has it: an empty MariaDB (a private mariadbd on a free port with an empty data
    /// directory; with KASSE_DB, a connection string, that server with its databases settings/storage/temp/log dropped),
    /// the licence-server stand-in on a free port and "mono PrisaLor.exe settings.json" on a free port.
    /// </summary>
    public class PrisaLorServer : IDisposable
    {
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));
        private static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;

        private readonly string _directory = Path.Combine(Path.GetTempPath(), "prisalor-tests-" + Guid.NewGuid().ToString("N"));
        private MariaDb _database;
        private Process _licenseServer;
        private Process _server;
        private Process _listener;
        private readonly StringBuilder _serverOutput = new StringBuilder();

        public string Connection { get; private set; }
        public virtual int Port { get; } = FreePort();
        public List<string> LicenseServerRequests { get; } = new List<string>();

        public string Output { get { lock (_serverOutput) return _serverOutput.ToString(); } }

        /// <summary>The folder of the device listener's "lp", which appends each print job to the file "printed" there.</summary>
        protected string Bin => Path.Combine(_directory, "bin");

        public PrisaLorServer()
        {
            try
            {
                Open();
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        private void Open()
        {
            Directory.CreateDirectory(_directory);
            _database = new MariaDb(_directory);
            Connection = _database.Connection;
            foreach (var database in new[] { "settings", "storage", "temp", "log" })
                Sql($"DROP DATABASE IF EXISTS `{database}`");
            Constants.MySqlConnection = Connection;

            var licensePort = FreePort();
            _licenseServer = Start("mono", Exe(Path.Combine("stubs", "LicenseServer"), "LicenseServer.exe") + " " + licensePort,
                line => { lock (LicenseServerRequests) LicenseServerRequests.Add(line); });
            File.WriteAllText(Path.Combine(_directory, "kasse.settings.json"),
                "{\"MySqlConnection\": \"" + Connection + "\", \"Port\": " + Port + ", \"LicenseServer\": \"http://127.0.0.1:" + licensePort + "\"}");
            StartServer();
        }

        public void StartServer()
        {
            _server = Start("mono", Exe("PrisaLor", "PrisaLor.exe") + " " + Path.Combine(_directory, "kasse.settings.json"),
                line => { lock (_serverOutput) _serverOutput.AppendLine(line); });
            WaitFor(() => Get("/Test"), () => _server.HasExited ? "PrisaLor ended: " + _serverOutput : null);
        }

        public void StopServer()
        {
            Stop(_server);
        }

        /// <summary>The device listener on :8005, with an "lp" on its PATH that appends each print job to Printed.</summary>
        public void StartListener()
        {
            Directory.CreateDirectory(Bin);
            File.WriteAllText(Path.Combine(Bin, "lp"), "#!/bin/sh\ncat >> \"" + Path.Combine(Bin, "printed") + "\"\n");
            Start("chmod", "+x " + Path.Combine(Bin, "lp"), null).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Bin + ":" + path);
            _listener = Start("mono", Exe("PosDeviceListener", "PosDeviceListener.exe"), null);
            Environment.SetEnvironmentVariable("PATH", path);
            WaitFor(() => new TcpClient().Connect("127.0.0.1", 8005), () => _listener.HasExited ? "listener ended" : null);
        }

        public void StopListener() => Stop(_listener);

        /// <summary>
        /// What "lp" got from the character <paramref name="from"/> on (the print jobs are sent in the background),
        /// waiting up to 20 s until it holds the text.
        /// </summary>
        public string Printed(string text = null, int from = 0)
        {
            var file = Path.Combine(Bin, "printed");
            var printed = string.Empty;
            for (var i = 0; i < 100 && (i == 0 || text != null && !printed.Contains(text)); i++)
            {
                Thread.Sleep(text == null ? 500 : 200);
                printed = File.Exists(file) ? File.ReadAllText(file, Encoding.GetEncoding("ISO-8859-1")).Substring(from) : string.Empty;
            }
            return printed;
        }

        public (HttpStatusCode Status, string Body) Get(string path) => Send("GET", path, null);

        public (HttpStatusCode Status, string Body) Post(string path, string json) => Send("POST", path, json);

        private (HttpStatusCode, string) Send(string method, string path, string json)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Port + path);
            request.Method = method;
            request.Timeout = 30000;
            if (json != null)
            {
                request.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(json);
                using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (response.StatusCode, reader.ReadToEnd());
        }

        public object Sql(string query)
        {
            using (var connection = new MySqlConnection(Connection))
            using (var command = new MySqlCommand(query, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public virtual void Dispose()
        {
            Stop(_listener);
            Stop(_server);
            Stop(_licenseServer);
            _database?.Dispose();
            try { Directory.Delete(_directory, true); } catch (Exception) { }
        }

        protected static string Exe(string projectFolder, string name) =>
            Path.Combine(Root, projectFolder, "bin", Configuration, "net48", name);

        protected static Process Start(string file, string arguments, Action<string> output)
        {
            var process = Process.Start(new ProcessStartInfo(file, arguments)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) output?.Invoke(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) output?.Invoke(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>The ZVT card-terminal stand-in over TLS on the port, once it listens (its key is made at its start).</summary>
        protected static Process StartTerminal(int port, int maxAmount)
        {
            var listening = new ManualResetEventSlim();
            var terminal = Start("mono", Exe(Path.Combine("stubs", "ZvtTerminal"), "ZvtTerminal.exe") + $" --port {port} --tls --max-amount {maxAmount}",
                line => { if (line.StartsWith("ZvtTerminal listening")) listening.Set(); });
            if (!listening.Wait(60000)) throw new InvalidOperationException("ZvtTerminal did not start");
            return terminal;
        }

        protected static void Stop(Process process)
        {
            if (process == null || process.HasExited) return;
            process.Kill();
            process.WaitForExit(10000);
        }

        public static void WaitFor(Action probe, Func<string> failure)
        {
            for (var i = 0; ; i++)
            {
                var message = failure();
                if (message != null) throw new InvalidOperationException(message);
                try
                {
                    probe();
                    return;
                }
                catch (Exception) when (i < 300)
                {
                    Thread.Sleep(200);
                }
            }
        }

        private static int _lastPort = 20000 + Process.GetCurrentProcess().Id % 10000;

        /// <summary>
        /// A port that is free now and was not handed out before in this run, below the ephemeral ports (32768 on):
        /// there neither MariaDB's port nor an outgoing connection takes it before its server binds it.
        /// </summary>
        protected static int FreePort()
        {
            while (true)
            {
                var port = Interlocked.Increment(ref _lastPort);
                try
                {
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }
    }
}
