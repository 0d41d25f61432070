/*
 * Opens a serial cash drawer named in a POSTed PrintRequest and echoes that name back as JSON.
 */
using System;
using PrisaLor.Containers;
using PosDeviceListener.TcpServices.Print;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    [RestResource]
    public class SerialPortRessource
    {
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/SerialCashDrawer")]
        public IHttpContext HandleGetPrintRequests(IHttpContext context)
        {
            String contents = context.Request.Payload;

            var request = JsonConvert.DeserializeObject<PrintRequest>(contents);

            // The PrinterName field carries the identifier handed to TriggerSerialCashDrawer; no
            // other request fields are used.
            CashDrawerUtility.TriggerSerialCashDrawer(request.PrinterName);

            string json = JsonConvert.SerializeObject(request.PrinterName);
            context.Response.SendResponse(json);
            return context;
        }
    }
}
