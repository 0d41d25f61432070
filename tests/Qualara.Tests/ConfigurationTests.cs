using System.IO;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.Configuration.Log;
using Xunit;

namespace Qualara.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void AppConfigAndLogConfig_AreSavedAndLoadedAsXml()
        {
            AppConfig appConfig = AppConfig.getInstance();
            appConfig.SetDefault();
            appConfig.ZVTConfiguration.TCPConfiguration.IPAddress = "127.0.0.1";
            appConfig.ZVTConfiguration.TCPConfiguration.Port = 20007;
            appConfig.ZVTConfiguration.PaymentType = 0x46;
            appConfig.MDBConfiguration.ReaderLevelType = ReaderLevelType.Level1;
            var appStream = new MemoryStream();
            appConfig.SetConfigStream(appStream);
            Assert.True(appConfig.Save());

            LogConfig logConfig = LogConfig.getInstance();
            logConfig.SetDefault();
            logConfig.LogFileName = "kasse.log";
            logConfig.LogDebugs = true;
            logConfig.LogLevel = 3;
            var logStream = new MemoryStream();
            logConfig.SetConfigStream(logStream);
            Assert.True(logConfig.Save());

            string xml = Encoding.UTF8.GetString(appStream.ToArray());
            Assert.Contains("<Port>20007</Port>", xml);
            Assert.Contains("<ReaderLevelType>Level1</ReaderLevelType>", xml);

            appConfig.SetDefault();
            logConfig.SetDefault();
            appStream.Position = 0;
            logStream.Position = 0;
            Assert.True(appConfig.Load(false));
            Assert.True(logConfig.Load(false));

            Assert.Equal("127.0.0.1", appConfig.ZVTConfiguration.TCPConfiguration.IPAddress);
            Assert.Equal(20007, appConfig.ZVTConfiguration.TCPConfiguration.Port);
            Assert.Equal(0x46, appConfig.ZVTConfiguration.PaymentType);
            Assert.Equal(ReaderLevelType.Level1, appConfig.MDBConfiguration.ReaderLevelType);
            Assert.Equal("kasse.log", logConfig.LogFileName);
            Assert.True(logConfig.LogDebugs);
            Assert.Equal(3, logConfig.LogLevel);

            appConfig.SetDefault();
            logConfig.SetDefault();
        }

        [Fact]
        public void Load_OfABrokenFile_FallsBackToDefaultsAndRewritesIt()
        {
            LogConfig logConfig = LogConfig.getInstance();
            logConfig.LogFileName = "kasse.log";
            var stream = new MemoryStream();
            byte[] broken = Encoding.UTF8.GetBytes("<LogConfig><LogLevel>x");
            stream.Write(broken, 0, broken.Length);
            stream.Position = 0;
            logConfig.SetConfigStream(stream);

            Assert.False(logConfig.Load());

            Assert.Equal("DebugLog.log", logConfig.LogFileName);
            Assert.Contains("<LogFileName>DebugLog.log</LogFileName>", Encoding.UTF8.GetString(stream.ToArray()));
        }
    }
}
