using System;
using Fenviza.TcpServices.Containers;
using Fenviza.TcpServices.Print;
using Cynox.ZvtEcrInterface;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using Wiffzack.Devices.CardTerminals.Commands;
using ZvtEcrInterface;

namespace Fenviza.TcpServices.TcpCommunication
{
    [RestResource]
    public class SerialPortRessource
    {
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/SerialCashDrawer")]
        public IHttpContext HandleGetPrintRequests(IHttpContext context)
        {
            String contents = context.Request.Payload;

            var request = JsonConvert.DeserializeObject<PrintRequest>(contents);

            CashDrawerUtility.TriggerSerialCashDrawer(request.PrinterName);

            string json = JsonConvert.SerializeObject(request.PrinterName);
            context.Response.SendResponse(json);
            return context;
        }
    }
}
