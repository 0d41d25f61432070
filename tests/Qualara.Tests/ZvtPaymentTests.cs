using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections;
using QUALARA.Configuration.Log;
using QUALARA.Error;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Shared.IO.Connections;
using Xunit;

// AppConfig/LogConfig sind Singletons: die Tests laufen nacheinander.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Qualara.Tests
{
    /// <summary>
    /// Kartenzahlung und Kassenschnitt über ZVTService gegen den Terminal-Stand-in, so wie
    /// FeigTerminalResponse (PosDeviceListener EcPaymentResponse_Feig.cs) die Bibliotheken aufruft.
    /// </summary>
    public class ZvtPaymentTests
    {
        // wie in PrepareFeigEcPayment / PrepareFeigDrawerPull
        private static AppConfig PrepareConfig()
        {
            AppConfig appConfig = AppConfig.getInstance();
            appConfig.SetDefault();
            LogConfig.getInstance().LogDebugs = false;
            LogConfig.getInstance().LogWarnings = false;
            LogConfig.getInstance().LogErrors = false;
            LogConfig.getInstance().LogFatals = false;
            appConfig.ZVTConfiguration.PaymentType |= 2;
            return appConfig;
        }

        private static TCPConfiguration TcpConfig(ushort port, bool ssl)
        {
            return new TCPConfiguration
            {
                IPAddress = "127.0.0.1",
                Port = port,
                IsSSL = ssl,
                ConnectionTimeoutMs = 5000,
                ReceiveTimeoutMs = 5000
            };
        }

        private class MyStatusInfo : ZVTStatusInfoCommand
        {
        }

        [Fact]
        public void PaymentOverTls_LogInReadCardPayLogOff()
        {
            using (var terminal = new ZvtTerminalProcess("--tls"))
            {
                AppConfig appConfig = PrepareConfig();
                var sslClientConnection = new SSLClientConnection(TcpConfig(terminal.Port, true));
                Assert.Same(AppError.APP_OK, sslClientConnection.Connect());

                var zvtService = new ZVTService(new ZVTSocketProtocol(sslClientConnection, 512));
                string print = string.Empty;
                zvtService.PrintEvent += (s) => { print += s; };

                Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTLoginCommand(appConfig.ZVTConfiguration.ZVTLogInConfiguration)));

                var myStatus = new MyStatusInfo();
                ZVTMessageFactory.CustomCommands.Add(myStatus);
                try
                {
                    Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTReadCardCommand(0x1E, 0x07)));

                    var payCommand = new ZVTPayCommand("1234");
                    Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(payCommand));
                    Assert.Equal(12.34m, decimal.Parse(((ZVTStatusInfoCommand)zvtService.LastStatusInfoCommand).Amount, System.Globalization.CultureInfo.InvariantCulture));

                    Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTLogoutCommand()));
                }
                finally
                {
                    ZVTMessageFactory.CustomCommands.Remove(myStatus);
                    sslClientConnection.Disconnect();
                }

                Assert.Contains("Betrag: EUR 12,34", print);
                Assert.Contains("Zahlung erfolgt", print);
            }
        }

        [Fact]
        public void ReconciliationOverTcp_SumsThePaymentsOfTheDay()
        {
            using (var terminal = new ZvtTerminalProcess(""))
            {
                AppConfig appConfig = PrepareConfig();
                var connection = new TCPClientConnection(TcpConfig(terminal.Port, false));
                Assert.Same(AppError.APP_OK, connection.Connect());
                var zvtService = new ZVTService(new ZVTSocketProtocol(connection, 512));
                string print = string.Empty;
                zvtService.PrintEvent += (s) => { print += s; };

                Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTLoginCommand(appConfig.ZVTConfiguration.ZVTLogInConfiguration)));
                Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTPayCommand("500")));
                print = string.Empty;

                Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTReconciliationCommand(ReconciliationType.Creditcard)));
                Assert.Equal(5.00m, decimal.Parse(((ZVTStatusInfoCommand)zvtService.LastStatusInfoCommand).Amount, System.Globalization.CultureInfo.InvariantCulture));
                Assert.Contains("Summe: EUR 5,00", print);

                zvtService.ExecuteCommand(new ZVTLogoutCommand());
                connection.Disconnect();
            }
        }

        [Fact]
        public void TerminalRefusals_AreReturnedAsTheirZvtErrors()
        {
            using (var terminal = new ZvtTerminalProcess("--max-amount 1000"))
            {
                AppConfig appConfig = PrepareConfig();
                var connection = new TCPClientConnection(TcpConfig(terminal.Port, false));
                Assert.Same(AppError.APP_OK, connection.Connect());
                var zvtService = new ZVTService(new ZVTSocketProtocol(connection, 512));

                // negative Quittung 84 6B auf das Kommando
                Assert.Same(ZVTError.ZVT_FUNCTION_DEACTIVATED, zvtService.ExecuteCommand(new ZVTPayCommand("100")));

                // Abbruch 06 1E C3 nach der Quittung
                Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTLoginCommand(appConfig.ZVTConfiguration.ZVTLogInConfiguration)));
                Assert.Same(ZVTError.ZVT_MAXIMUM_AMOUNT_EXCEEDED, zvtService.ExecuteCommand(new ZVTPayCommand("1001")));

                // die Verbindung bleibt nutzbar
                Assert.Same(AppError.APP_OK, zvtService.ExecuteCommand(new ZVTPayCommand("1000")));
                connection.Disconnect();
            }
        }

        [Fact]
        public void SslConnect_WithoutTerminal_IsNotAppOk()
        {
            PrepareConfig();
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            ushort port = (ushort)((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Assert.Same(AppError.COMMUNICATION_ERROR, new SSLClientConnection(TcpConfig(port, true)).Connect());
        }
    }
}
