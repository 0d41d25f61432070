/*
 * SignalR hub class whose public method clients can call by name over a hub connection.
 */
using LorsaLio.Module;
using LorsaLio.Utility;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace PrisaLor.Hubs
{
    public class FiscalHub : Hub
    {
        public void SmartCardConnectionChanged()
        {
        }
    }
}
