using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUALARA.Configuration.App;
using QUALARA.Configuration.Log;
using QUALARA.Error;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Shared.IO.Connections;
using Cynox.ZvtEcrInterface;
using Grapevine;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using IxnoNo.Wrappers.Ecr;
using Newtonsoft.Json;
using PrisaLor.Containers;
using Wiffzack.Devices.CardTerminals.Commands;
using Wiffzack.Devices.CardTerminals.Protocols.ZVT.ApplicationLayer.Parameters;
using ZvtEcrInterface;
using Application = System.Windows.Forms.Application;
using IoHelper = PosDeviceListener.Utilities.IoHelper;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
#if ECR_ZVT_RESPONSE_WRAPPER_COPY // nicht gebaut: IxnoNo.Wrappers.Ecr.EcrZvtResponseWrapper ist die vollständigere Kopie
    public class EcrZvtResponseWrapper
    {
        public long TerminalReceiptId { get; set; }
        public long TerminalId { get; set; }
        public long TransactionId { get; set; }
        public bool Success { get; set; }
        public long SequenceNumber { get; set; }
        public long TraceNumber { get; set; }
        public int CardTypeId { get; set; }
        public string CardTypeName { get; set; }
        public int PaymentType { get; set; }
        public string CreditCardContractNumber { get; set; }
        public string CreditCardAdditional { get; set; }
        public string PrintableBlob { get; set; }
        public string Exception { get; set; } = string.Empty;
        public int EcrType { get; set; } = 1;
    }
#endif
    
    [RestResource]
    public class EcPaymentResponse
    {
        [ThreadStatic]
        private static ZvtCommunication _communication;
        private static TextWriter _writer;
        
        private ZvtPaymentResult result;
        
        private static void Register()
        {
            try
            {
                var lstFields = new List<TLVItem>();

                var tlvItem = new TLVItem(new TLV.TLVTag(TagValue.RegistrationConfigurationByte), null);
                if (tlvItem.SubItems.Any()) { lstFields.Add(tlvItem); }
                
                _communication?.Register(lstFields);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                if (!Utilities.SystemUtility.RunningOnLinux()) Cursor.Current = Cursors.Default; // ohne Anzeige (Linux-Dienst) gibt es keinen Cursor
            }
        }
        
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareEcPayment")]
        public IHttpContext HandlePaymentRequests(IHttpContext context)
        {
            var container = JsonConvert.DeserializeObject<EcContainer>(context.Request.Payload);
            
            _writer = Console.Out;
            IoHelper.StopBitSetting(container);

            _communication = new ZvtCommunication(new ZvtSerialPortSettings(container.Port, container.BaudRate, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.Two), _writer, Wiffzack.Diagnostic.Log.LogLevel.All);

            if (container.NetworkZvt)
            {
                _communication = new ZvtCommunication(new ZvtNetworkSettings(container.ZvtIpAddress, container.ZvtNetworkPort), _writer, Wiffzack.Diagnostic.Log.LogLevel.All);
            }
            else
            {
                _communication = new ZvtCommunication(new ZvtSerialPortSettings(container.Port, container.BaudRate, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.Two), _writer, Wiffzack.Diagnostic.Log.LogLevel.All);
            }
            
            try
            {
                //amount is representing payment sum in cents
                result = _communication.Pay((uint)container.PaymentSum);
            }
            catch (Exception)
            {
                result = new ZvtPaymentResult(new PaymentResult() { Success = false, ProtocolSpecificErrorCode = -257, ProtocolSpecificErrorDescription = "ConnectionFailed"});
            }

            if (result == null)
            {
                var prepareEcPayment = new EcrZvtResponseWrapper();
                prepareEcPayment.Success = true;
                    
                context.Response.SendResponse(JsonConvert.SerializeObject(prepareEcPayment));
            }
            else
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(EcrExtensions.WrapResult(result)));
            }
            
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareEcRefund")]
        public IHttpContext HandleRefundRequests(IHttpContext context)
        {
            var container = JsonConvert.DeserializeObject<EcContainer>(context.Request.Payload);

            _writer = Console.Out;
            IoHelper.StopBitSetting(container);

            _communication = container.NetworkZvt
                ? new ZvtCommunication(new ZvtNetworkSettings(container.ZvtIpAddress, container.ZvtNetworkPort), _writer, Wiffzack.Diagnostic.Log.LogLevel.All)
                : new ZvtCommunication(new ZvtSerialPortSettings(container.Port, container.BaudRate, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.Two), _writer, Wiffzack.Diagnostic.Log.LogLevel.All);
            
            Register();
            
            var refundResponse = _communication.Refund((uint)container.PaymentSum);

            context.Response.SendResponse(JsonConvert.SerializeObject(refundResponse.Success));
            
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareEcEndOfDay")]
        public IHttpContext HandleEndOfDayRequests(IHttpContext context)
        {
            var container = JsonConvert.DeserializeObject<EcContainer>(context.Request.Payload);

            _writer = Console.Out;
            IoHelper.StopBitSetting(container);

            _communication = container.NetworkZvt
                ? new ZvtCommunication(new ZvtNetworkSettings(container.ZvtIpAddress, container.ZvtNetworkPort), _writer, Wiffzack.Diagnostic.Log.LogLevel.All)
                : new ZvtCommunication(new ZvtSerialPortSettings(container.Port, container.BaudRate, System.IO.Ports.Parity.None, System.IO.Ports.StopBits.Two), _writer, Wiffzack.Diagnostic.Log.LogLevel.All);
            
            Register();

            var endOfDayResponse = _communication.EndOfDay();
            
            context.Response.SendResponse(JsonConvert.SerializeObject(endOfDayResponse.Success));

            return context;
        }
    }
}
