using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MySql.Data.MySqlClient;

namespace LorsaLio.Tests
{
    /// <summary>
    /// The MariaDB of a test run: without KASSE_DB (a connection string) a private mariadbd on a free port with an empty
    /// data directory below the given folder, stopped on Dispose; with KASSE_DB that server. Also used by PrisaLor.Tests.
    /// </summary>
    public sealed class MariaDb : IDisposable
    {
        private readonly Process _server;

        public string Connection { get; }

        public MariaDb(string directory)
        {
            Connection = Environment.GetEnvironmentVariable("KASSE_DB");
            if (string.IsNullOrWhiteSpace(Connection))
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                using (var install = Process.Start(new ProcessStartInfo("mariadb-install-db",
                           $"--no-defaults --datadir={directory}/data --user={Environment.UserName} --auth-root-authentication-method=normal --skip-test-db")
                           { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                {
                    install.StandardOutput.ReadToEnd();
                    var error = install.StandardError.ReadToEnd();
                    install.WaitForExit();
                    if (install.ExitCode != 0) throw new InvalidOperationException("mariadb-install-db failed: " + error);
                }
                _server = Process.Start(new ProcessStartInfo("mariadbd",
                    $"--no-defaults --datadir={directory}/data --user={Environment.UserName} --port={port} --bind-address=127.0.0.1 " +
                    $"--socket={directory}/mysqld.sock --pid-file={directory}/mysqld.pid --skip-log-bin")
                    { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                _server.ErrorDataReceived += (s, e) => { };
                _server.BeginErrorReadLine();
                _server.BeginOutputReadLine();
                Connection = $"Server=127.0.0.1;Port={port};Uid=root;Pwd=;SslMode=None;CharSet=utf8mb4";
            }
            for (var i = 0; ; i++)
            {
                try
                {
                    using (var connection = new MySqlConnection(Connection)) connection.Open();
                    break;
                }
                catch (Exception) when (i < 300)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            if (_server == null || _server.HasExited) return;
            _server.Kill();
            _server.WaitForExit(10000);
        }
    }
}
