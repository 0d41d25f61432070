/*
 * Two Grapevine HTTP POST handlers drive a card terminal over an SSL TCP connection using the ZVT
 * command set. Each handler calls SetDefault on the AppConfig instance, switches off every log
 * level, and reads the terminal address and port from the JSON request body. It then connects,
 * logs in and runs its own commands, and writes a single JSON reply before disconnecting. The
 * payment route runs a read-card command and then a pay command, and returns the text collected
 * from PrintEvent. The other route runs a credit-card reconciliation. A failed connect or login
 * returns at once with an error object.
 */
using System;
using Newtonsoft;
using Newtonsoft.Json;
using Grapevine.Server.Attributes;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Shared;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections;
using QUALARA.Configuration.Log;
using QUALARA.Shared.IO.Connections;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Error;
using System.Net;
using Cynox.ZvtEcrInterface;
using Wiffzack.Devices.CardTerminals.Commands;
using PrisaLor.Containers;
using IxnoNo.Wrappers.Ecr;



namespace PosDeviceListener.TcpServices.TcpCommunication
{
    /// <summary>
    /// Grapevine scans for this attribute to find the routes declared below, and each route method
    /// receives the request context and returns it.
    /// </summary>
    [RestResource]
    public class FeigTerminalResponse
    {
        /// <summary>
        /// The pattern is anchored only at the start, so any path that begins with this text also
        /// matches.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareFeigEcPayment")]
        public IHttpContext PrepareFeigEcPayment(IHttpContext context)
        {
            AppConfig appConfig = AppConfig.getInstance();

            // PaymentType is changed after this call, so whatever SetDefault writes cannot
            // overwrite that change.
            appConfig.SetDefault();

            LogConfig.getInstance().LogDebugs = false;
            LogConfig.getInstance().LogWarnings = false;
            LogConfig.getInstance().LogErrors = false;
            LogConfig.getInstance().LogFatals = false;

            // Setting this bit leaves the other bits as they are: for example 0 becomes 2, 1
            // becomes 3 and 2 stays 2.
            appConfig.ZVTConfiguration.PaymentType |= 2;

            // If the body is the JSON literal null, container is null and the next property access
            // throws.
            var container = JsonConvert.DeserializeObject<EcContainer>(context.Request.Payload);

            //prepare configs
            var tcpConfig = new QUALARA.Configuration.App.Sections.TCPConfiguration();

            tcpConfig.IPAddress = container.ZvtIpAddress;
            // The port is parsed from its text form, so a value outside 0 to 65535, such as 70000,
            // throws OverflowException instead of returning an error reply.
            tcpConfig.Port = UInt16.Parse(container.ZvtNetworkPort.ToString());
            tcpConfig.IsSSL = true;
            tcpConfig.ConnectionTimeoutMs = 5000;
            tcpConfig.ReceiveTimeoutMs = 5000;

            var sslClientConnection = new SSLClientConnection(tcpConfig);

            AppError resError = sslClientConnection.Connect();

            if (resError != AppError.APP_OK)
            {
                // This reply has a different JSON shape from the EcrZvtResponseWrapper replies
                // further down. No Disconnect is called here because the connection was never
                // made.
                var errorPaymentResult = new PaymentResult
                {
                    Success = false,
                    ProtocolSpecificErrorCode = -257,
                    ProtocolSpecificErrorDescription = "Network connection failed"
                };
                var error = new ZvtPaymentResult(errorPaymentResult);
                context.Response.SendResponse(JsonConvert.SerializeObject(error));
                return context;
            }

            // Every later command goes through this service, which works over the connection that
            // has just been opened.
            ZVTService zvtService = new ZVTService(
                new ZVTSocketProtocol(
                    sslClientConnection,
                    512
                )
            );
            string print = string.Empty;
            // Each chunk the terminal prints is appended in the order it arrives. The joined text
            // is returned only when the whole sequence succeeds.
            zvtService.PrintEvent += (s) => { print += s; };

            // Login is the first command and must succeed before read-card or pay is sent. On
            // failure the handler disconnects without sending a logout.
            resError = zvtService.ExecuteCommand(new ZVTLoginCommand(appConfig.ZVTConfiguration.ZVTLogInConfiguration));

            if (resError != AppError.APP_OK)
            { 
                var loginError = new EcrZvtResponseWrapper
                {
                    Success = false,
                    Exception = "Log In failed"
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(loginError));
                sslClientConnection.Disconnect();
                return context;
            }

            var readCardCommand = new ZVTReadCardCommand(
                0x1E,
                0x07);

            var myStatus = new MyStatusInfo();
            // CustomCommands is reached through the type name, so each request adds another
            // instance to that shared collection before the read-card exchange.
            ZVTMessageFactory.CustomCommands.Add(myStatus);

            resError = zvtService.ExecuteCommand(readCardCommand);

            if (resError != AppError.APP_OK)
            {
                var errorReadCard = new EcrZvtResponseWrapper
                {
                    Success = false,
                    Exception = "Could not 'Read Card'"
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(errorReadCard));
                sslClientConnection.Disconnect();
                return context;
            }

            // The amount is passed as the text from its default ToString, so that text form
            // decides what the pay command receives.
            var payCommand = new ZVTPayCommand(container.PaymentSum.ToString());

            resError = zvtService.ExecuteCommand(payCommand);

            if (resError != AppError.APP_OK)
            {
                var error = new EcrZvtResponseWrapper
                {
                    Success = false,
                    Exception = "Payment failed"
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(error));
                sslClientConnection.Disconnect();
                return context;
            }

            Console.WriteLine(payCommand);
            // The logout result is ignored, and the success reply is sent whatever it returns.
            zvtService.ExecuteCommand(new ZVTLogoutCommand());

            var prepareEcPayment = new EcrZvtResponseWrapper
            {
                Success = true,
                PrintableBlob = print
            };
            context.Response.SendResponse(JsonConvert.SerializeObject(prepareEcPayment));
            sslClientConnection.Disconnect();
            return context;

        }

        /// <summary>
        /// Apart from the route path, the steps up to login match the payment route. After login
        /// this route runs only a reconciliation.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareFeigDrawerPull")]
        public IHttpContext PrepareFeigDrawerPull(IHttpContext context)
        {
            AppConfig appConfig = AppConfig.getInstance();

            appConfig.SetDefault();

            LogConfig.getInstance().LogDebugs = false;
            LogConfig.getInstance().LogWarnings = false;
            LogConfig.getInstance().LogErrors = false;
            LogConfig.getInstance().LogFatals = false;

            appConfig.ZVTConfiguration.PaymentType |= 2;

            var container = JsonConvert.DeserializeObject<EcContainer>(context.Request.Payload);

            //prepare configs
            var tcpConfig = new QUALARA.Configuration.App.Sections.TCPConfiguration();

            tcpConfig.IPAddress = container.ZvtIpAddress;
            tcpConfig.Port = UInt16.Parse(container.ZvtNetworkPort.ToString());
            tcpConfig.IsSSL = true;
            tcpConfig.ConnectionTimeoutMs = 5000;
            tcpConfig.ReceiveTimeoutMs = 5000;

            var sslClientConnection = new SSLClientConnection(tcpConfig);

            AppError resError = sslClientConnection.Connect();

            if (resError != AppError.APP_OK)
            {
                var errorPaymentResult = new PaymentResult
                {
                    Success = false,
                    ProtocolSpecificErrorCode = -257,
                    ProtocolSpecificErrorDescription = "Network connection failed"
                };
                var error = new ZvtPaymentResult(errorPaymentResult);
                context.Response.SendResponse(JsonConvert.SerializeObject(error));
                // No Disconnect is needed here because Connect did not succeed.
                return context;
            }

            ZVTService zvtService = new ZVTService(
                new ZVTSocketProtocol(
                    sslClientConnection,
                    512
                )
            );
            string print = string.Empty;
            zvtService.PrintEvent += (s) => { print += s; };

            resError = zvtService.ExecuteCommand(new ZVTLoginCommand(appConfig.ZVTConfiguration.ZVTLogInConfiguration));

            if (resError != AppError.APP_OK)
            {
                var loginError = new EcrZvtResponseWrapper
                {
                    Success = false,
                    Exception = "Log In failed"
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(loginError));
                sslClientConnection.Disconnect();
                return context;
            }

            // This is the only terminal command after login on this route. It asks for a
            // credit-card reconciliation.
            var reconciliationCommand = new ZVTReconciliationCommand(ReconciliationType.Creditcard);

            resError = zvtService.ExecuteCommand(reconciliationCommand);

            // Unlike the payment route, a failure here does not return early. Both branches fall
            // through to logout and disconnect.
            if (resError != AppError.APP_OK)
            {
                EcrZvtResponseWrapper reconciliationResponse = new EcrZvtResponseWrapper
                {
                    Success = false,
                    Exception = "Reconciliation command failed"
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(reconciliationResponse));
            }
            else
            {
                // Printed text is still gathered through PrintEvent, but this reply does not
                // include it.
                EcrZvtResponseWrapper reconciliationResponse = new EcrZvtResponseWrapper
                {
                    Success = true
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(reconciliationResponse));
            }

            zvtService.ExecuteCommand(new ZVTLogoutCommand());
            sslClientConnection.Disconnect();
            return context;    
        }
    }
    
    /// <summary>
    /// Derives from the status-info command, and the payment route registers it with
    /// ZVTMessageFactory before reading the card. The setter of HasGirocard is private, so only
    /// code in this class can change it, and the constructor sets it to false.
    /// </summary>
    internal class MyStatusInfo : ZVTStatusInfoCommand
    {
        /// <summary>
        /// Indicates if the terminal has Girocard installed.
        /// </summary>
        public bool HasGirocard { get; private set; }

        /// <summary>
        /// Instantiates new StatusInfo object
        /// </summary>
        public MyStatusInfo()
               : base()
        {
            HasGirocard = false;
        }
    }
}
