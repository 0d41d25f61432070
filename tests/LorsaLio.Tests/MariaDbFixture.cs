using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IxnoNo;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using PrisaLor.Module;
using Xunit;

namespace LorsaLio.Tests
{
    /// <summary>
    /// A fresh MariaDB for one test run. Without KASSE_DB a private mariadbd is started on a free port with an empty data
    /// directory (and stopped at the end); with KASSE_DB (a connection string) that server is used and its databases
    /// settings/storage/temp/log are dropped first. The schema is made by the program's own code:
    /// DatabaseCreationModule.CreateDefaultSchemaAsync and the migrations of SettingsDbAdapter.UpdateDatabase.
    /// </summary>
    public sealed class MariaDbFixture : IDisposable
    {
        private readonly Process _server;
        private readonly string _directory;

        public MariaDbFixture()
        {
            var connection = Environment.GetEnvironmentVariable("KASSE_DB");
            if (string.IsNullOrWhiteSpace(connection))
            {
                _directory = Path.Combine(Path.GetTempPath(), "lorsalio-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_directory);
                var port = FreePort();
                Run("mariadb-install-db", $"--no-defaults --datadir={_directory}/data --user={Environment.UserName} " +
                                          "--auth-root-authentication-method=normal --skip-test-db");
                _server = Process.Start(new ProcessStartInfo("mariadbd",
                    $"--no-defaults --datadir={_directory}/data --user={Environment.UserName} --port={port} --bind-address=127.0.0.1 " +
                    $"--socket={_directory}/mysqld.sock --pid-file={_directory}/mysqld.pid --skip-log-bin")
                {
                    UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true
                });
                _server.ErrorDataReceived += (s, e) => { };
                _server.BeginErrorReadLine();
                _server.BeginOutputReadLine();
                connection = $"Server=127.0.0.1;Port={port};Uid=root;Pwd=;SslMode=None;CharSet=utf8mb4";
                WaitForServer(connection);
            }

            Constants.MySqlConnection = connection;
            foreach (var database in new[] { "settings", "storage", "temp", "log" })
                new BaseDbAdapter(connection, string.Empty).ExecuteRawAsync($"DROP DATABASE IF EXISTS `{database}`").Wait();

            DatabaseCreationModule.CreateDefaultSchemaAsync().Wait();
            SettingsDbAdapter.UpdateDatabase();
            StaticHelpers.StaticConfig = null;
        }

        public void Dispose()
        {
            if (_server == null)
                return;
            try
            {
                if (!_server.HasExited)
                {
                    _server.Kill();
                    _server.WaitForExit(10000);
                }
                Directory.Delete(_directory, true);
            }
            catch (Exception)
            {
                // the temp directory is left behind
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments)
                   { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(file + " failed: " + error);
            }
        }

        private static void WaitForServer(string connection)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    new BaseDbAdapter(connection, string.Empty).ExecuteRawAsync("SELECT 1").Wait();
                    return;
                }
                catch (Exception) when (i < 100)
                {
                    Thread.Sleep(200);
                }
            }
        }
    }

    [CollectionDefinition("MariaDB")]
    public class MariaDbCollection : ICollectionFixture<MariaDbFixture>
    {
    }
}
