/*
 * Exposes three POST routes that drive a card terminal over the ZVT protocol: payment, refund and
 * end-of-day. Each handler reads an EcContainer from the JSON body and picks network or serial
 * settings from it. It then opens a new ZvtCommunication into the thread-static field and runs one
 * terminal operation. Refund and end-of-day call Register on that connection first. Payment
 * replies with a wrapped result, while the other two reply with a bare success flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using Fenviza.TcpServices.Containers;
using Cynox.ZvtEcrInterface;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using Wiffzack.Devices.CardTerminals.Commands;
using Wiffzack.Devices.CardTerminals.Protocols.ZVT.ApplicationLayer.Parameters;
using Wiffzack.Diagnostic.Log;
using ZvtEcrInterface;

namespace Fenviza.TcpServices.TcpCommunication
{
    [RestResource]
    public class EcPaymentResponse
    {
        /// <summary>
        /// ThreadStatic gives each server thread its own connection, so Register must run on the
        /// same thread that assigned it, as the handlers do.
        /// </summary>
        [ThreadStatic]
        private static ZvtCommunication _communication;
        /// <summary>
        /// Shared by all threads; each handler sets it to Console.Out before passing it to
        /// ZvtCommunication as the log target at full level.
        /// </summary>
        private static TextWriter _writer;
        /// <summary>
        /// Set only by HandlePaymentRequests; refund and end-of-day use locals instead.
        /// </summary>
        private ZvtPaymentResult result;

        /// <summary>
        /// Sends a registration to the terminal on the current thread's connection. The result is
        /// discarded and any exception is swallowed, so the following refund or end-of-day still
        /// runs if registration fails.
        /// </summary>
        private static void Register()
        {
            try
            {
                List<TLVItem> items = new List<TLVItem>();
                var test = new TLVItem(new TLV.TLVTag(TagValue.DeviceIDDesignation));
                // The DeviceIDDesignation item is added only if it has sub-items; otherwise
                // Register receives an empty list.
                if (test.SubItems.Any())
                {
                    items.Add(test);
                }

                InitialisationResult result = _communication?.Register(items);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts a payment at the EC-Terminal
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareEcPayment")]
        public IHttpContext HandlePaymentRequests(IHttpContext context)
        {
            var contents = context.Request.Payload;

            var ecContainer = JsonConvert.DeserializeObject<EcContainer>(contents);

            _writer = Console.Out;
            _communication = new ZvtCommunication(new ZvtSerialPortSettings(ecContainer.Port, ecContainer.BaudRate, Parity.None, StopBits.Two), _writer, LogLevel.Full);

            // Network settings take an IP address and port; serial settings use the container's
            // port and baud rate with no parity and two stop bits.
            if (ecContainer.NetworkZvt)
            {
                _communication = new ZvtCommunication(new ZvtNetworkSettings(ecContainer.ZvtIpAddress, ecContainer.ZvtNetworkPort), _writer, LogLevel.Full);
            }
            else
            {
                _communication = new ZvtCommunication(new ZvtSerialPortSettings(ecContainer.Port, ecContainer.BaudRate, Parity.None, StopBits.Two), _writer, LogLevel.Full);
            }
            

            try
            {
                result = _communication.Pay((uint) ecContainer.PaymentSum);
            }
            catch (Exception)
            {
                // A thrown exception becomes a failed result with code -0x101 and
                // "ConnectionFailed", so the client still receives JSON instead of an HTTP error.
                result = new ZvtPaymentResult(new PaymentResult
                {
                    Success = false,
                    ProtocolSpecificErrorCode = -0x101,
                    ProtocolSpecificErrorDescription = "ConnectionFailed"
                });
            }

            // A null result from Pay is sent to the client as a wrapper with Success set to true.
            if (result == null)
            {
                var wrapper = new EcrZvtResponseWrapper
                {
                    Success = true
                };
                context.Response.SendResponse(JsonConvert.SerializeObject(wrapper));
            }
            else
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(result.WrapResult()));
            }

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareEcRefund")]
        public IHttpContext HandleRefundRequests(IHttpContext context)
        {
            var contents = context.Request.Payload;

            var ecContainer = JsonConvert.DeserializeObject<EcContainer>(contents);

            _writer = Console.Out;
            // Same network-or-serial choice as the payment handler, written as one conditional
            // expression.
            _communication = ecContainer.NetworkZvt ? new ZvtCommunication(new ZvtNetworkSettings(ecContainer.ZvtIpAddress, ecContainer.ZvtNetworkPort), _writer, LogLevel.Full) : new ZvtCommunication(new ZvtSerialPortSettings(ecContainer.Port, ecContainer.BaudRate, Parity.None, StopBits.Two), _writer, LogLevel.Full);

            Register();
            // Unlike Pay, this call has no catch, so a connection exception leaves the handler
            // without a response being sent here.
            var result = _communication.Refund((uint) ecContainer.PaymentSum);
            // Only the Boolean is serialized, so the body is the JSON literal true or false.
            context.Response.SendResponse(JsonConvert.SerializeObject(result.Success));
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/PrepareEcEndOfDay")]
        public IHttpContext HandleEndOfDayRequests(IHttpContext context)
        {
            var contents = context.Request.Payload;

            var ecContainer = JsonConvert.DeserializeObject<EcContainer>(contents);

            _writer = Console.Out;
            _communication = ecContainer.NetworkZvt ? new ZvtCommunication(new ZvtNetworkSettings(ecContainer.ZvtIpAddress, ecContainer.ZvtNetworkPort), _writer, LogLevel.Full) : new ZvtCommunication(new ZvtSerialPortSettings(ecContainer.Port, ecContainer.BaudRate, Parity.None, StopBits.Two), _writer, LogLevel.Full);

            Register();
            // End-of-day has the same pattern: registration first, then a bare success flag, with
            // exceptions not caught.
            var result = _communication.EndOfDay();
            context.Response.SendResponse(JsonConvert.SerializeObject(result.Success));
            return context;
        }

    }
}
