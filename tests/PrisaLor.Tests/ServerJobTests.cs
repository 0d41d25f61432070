using System;
using System.Linq;
using System.Net;
using IxnoNo;
using LorsaLio.Module;
using LorsaLio.Utility;
using Xunit;

namespace PrisaLor.Tests
{
    [CollectionDefinition("PrisaLor server")]
    public class PrisaLorServerCollection
    {
    }

    /// <summary>
    /// The jobs of the start, the licence layer and the log-in, by HTTP against the started program.
    /// </summary>
    [Collection("PrisaLor server")]
    public class ServerJobTests : IClassFixture<ServerJobTests.Server>
    {
        /// <summary>
        /// The server started once on an empty database, with two users made by the program's own user code.
        /// </summary>
        public class Server : PrisaLorServer
        {
            public Server()
            {
                UsersModule.SaveUser(new User { Name = "Anna", Login = "anna", Password = "4711", MagneticKey = "MK-0815",
                    Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
                UsersModule.SaveUser(new User { Name = "Bert", Login = "bert", Password = "1234",
                    Settings = Enumerable.Repeat(false, Constants.UserSettingsArrayLength).ToList() }).Wait();
            }
        }

        private readonly Server _server;

        public ServerJobTests(Server server)
        {
            _server = server;
        }

        [Fact]
        public void StartOnEmptyDatabase_MakesSchemaLoadsConfigAndStartsDemo()
        {
            Assert.Equal(4L, Convert.ToInt64(_server.Sql(
                "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME IN ('settings','storage','temp','log')")));
            Assert.Equal(1L, Convert.ToInt64(_server.Sql(
                "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'settings' AND TABLE_NAME = 'tbl_personal'")));
            var stamp = long.Parse(SettingsParameterModule.GetSettingsParameterValueByName("DEMO_STAMP").Result);
            Assert.InRange(DateTime.Now - DateUtility.ConvertFromUnixTimestamp(stamp), TimeSpan.Zero, TimeSpan.FromHours(1));
            var home = _server.Get("/");
            Assert.Equal(HttpStatusCode.OK, home.Status);
            Assert.Contains("<title>Backoffice</title>", home.Body);
        }

        [Fact]
        public void IsActivated_InDemo_IsTrue()
        {
            Assert.Equal("true", _server.Get("/IsActivated").Body);
        }

        [Fact]
        public void ActivateClient_MadeUpKey_IsRefusedAfterAskingTheLicenseServer()
        {
            var answer = _server.Post("/activateClient", "{\"Key\":\"1234-5678-9ABC-DEF0\",\"Version\":\"7\"}");

            Assert.Equal(HttpStatusCode.InternalServerError, answer.Status);
            lock (_server.LicenseServerRequests)
                Assert.Contains(_server.LicenseServerRequests, line => line.Contains("/BLGEN/actions/activate.php?code=1234-5678-9ABC-DEF0"));
            Assert.Null(_server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'IS_ACTIVATED'"));
        }

        [Fact]
        public void LoginPlebUser_WithPassword_GivesSessionThatGetActiveUserShows()
        {
            var session = _server.Post("/LoginPlebUser", "{\"PotzWord\":\"4711\"}").Body.Trim('"');
            Assert.NotEqual("0", session);

            var user = _server.Get("/GetActiveUser?me=" + session);

            Assert.Equal(HttpStatusCode.OK, user.Status);
            Assert.Contains("\"Name\":\"Anna\"", user.Body);
            Assert.Contains("\"Password\":\"\"", user.Body);
        }

        [Fact]
        public void LoginUserMagnetic_WithKey_GivesSession()
        {
            var session = _server.Post("/LoginUserMagnetic", "{\"PotzWord\":\"MK-0815\"}").Body.Trim('"');

            Assert.Contains("\"Name\":\"Anna\"", _server.Get("/GetActiveUser?me=" + session).Body);
        }

        [Fact]
        public void LoginPlebUser_WrongPassword_IsRefused()
        {
            Assert.Equal("\"0\"", _server.Post("/LoginPlebUser", "{\"PotzWord\":\"falsch\"}").Body);
        }

        [Fact]
        public void LoginUser_WithoutOfficeRight_IsRefusedWhereLoginPlebUserLetsIn()
        {
            Assert.Equal("\"0\"", _server.Post("/LoginUser", "{\"PotzWord\":\"1234\"}").Body);
            Assert.NotEqual("\"0\"", _server.Post("/LoginPlebUser", "{\"PotzWord\":\"1234\"}").Body);
        }

        [Fact]
        public void GetActiveUser_UnknownSession_IsBadRequest()
        {
            Assert.Equal(HttpStatusCode.BadRequest, _server.Get("/GetActiveUser?me=unbekannt").Status);
        }

        [Fact]
        public void OtherKeyPaths_SerialModuleAndDatev_AllRefuse()
        {
            Assert.Equal(HttpStatusCode.InternalServerError,
                _server.Post("/activateSerial", "{\"Serial\":\"1234-5678\",\"Version\":\"7\"}").Status);
            Assert.Equal(HttpStatusCode.InternalServerError,
                _server.Post("/activateClient", "{\"Key\":\"1234-5678\",\"Version\":\"12\"}").Status);
            Assert.Equal(HttpStatusCode.NotFound,
                _server.Post("/activateClient", "{\"ClientId\":\"1\",\"InvoiceId\":\"2\",\"Version\":\"22\"}").Status);
            Assert.Equal("true", _server.Get("/IsActivated").Body);
        }

        [Fact]
        public void SaveSpecificConfig_DemoStamp_IsNotChanged()
        {
            var before = _server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'DEMO_STAMP'");

            _server.Post("/SaveSpecificConfig", "{\"Name\":\"DEMO_STAMP\",\"Value\":\"99999999999999\"}");

            Assert.Equal(before, _server.Sql("SELECT Value FROM settings.tbl_config WHERE Setting = 'DEMO_STAMP'"));
        }
    }

    /// <summary>
    /// A server started after the 30-day demo ran out.
    /// </summary>
    [Collection("PrisaLor server")]
    public class DemoExpiredTests : IClassFixture<PrisaLorServer>
    {
        private readonly PrisaLorServer _server;

        public DemoExpiredTests(PrisaLorServer server)
        {
            _server = server;
        }

        [Fact]
        public void ServerStartedAfterDemoRanOut_IsActivatedFalse()
        {
            _server.StopServer();
            Constants.MySqlConnection = _server.Connection;
            SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEMO_STAMP",
                DateUtility.ToMillisecondEpoch(DateTime.Now.AddDays(-31)).ToString())).Wait();
            _server.StartServer();

            Assert.Equal("false", _server.Get("/IsActivated").Body);
        }
    }
}
