using System;
using System.IO;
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
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "lorsalio-tests-" + Guid.NewGuid().ToString("N"));
        private readonly MariaDb _server;

        public MariaDbFixture()
        {
            Directory.CreateDirectory(_directory);
            _server = new MariaDb(_directory);
            var connection = _server.Connection;

            Constants.MySqlConnection = connection;
            foreach (var database in new[] { "settings", "storage", "temp", "log" })
                new BaseDbAdapter(connection, string.Empty).ExecuteRawAsync($"DROP DATABASE IF EXISTS `{database}`").Wait();

            DatabaseCreationModule.CreateDefaultSchemaAsync().Wait();
            SettingsDbAdapter.UpdateDatabase();
            StaticHelpers.StaticConfig = null;
        }

        public void Dispose()
        {
            _server.Dispose();
            try
            {
                Directory.Delete(_directory, true);
            }
            catch (Exception)
            {
                // the temp directory is left behind
            }
        }
    }

    [CollectionDefinition("MariaDB")]
    public class MariaDbCollection : ICollectionFixture<MariaDbFixture>
    {
    }
}
