/*
 * SignalR hub for web orders. WebOrderDeleted rebroadcasts the given order to every connected
 * client, while WebOrderAdded does nothing with its argument.
 */
using PrisaLor.Module;
using PrisaLor.Utility;
using LorsaLio.Module;
using IxnoNo;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace PrisaLor.Hubs
{
    public class WebOrderHub : Hub
    {
        public void WebOrderAdded(CompositeOrderItem order)
        {
            
        }

        public void WebOrderDeleted(CompositeOrderItem order)
        {
            Clients.All.WebOrderDeleted(order);
        }
    }
}
