// Stand-in für ASP.NET SignalR 2: Hub, GlobalHost (ConnectionManager.GetHubContext<T>()) und HubContext.
// Clients.All.<Methode>(...) geht als Server-Sent Event an jede verbundene Seite (siehe Hubs/EventStream.cs).
// Anders als im Original ist Clients auch bei einem mit new angelegten Hub gesetzt (PrisaLor hält Startup.Detail so).
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;

namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        public HubConnectionContext Clients => GlobalHost.ConnectionManager.GetHubContext(GetType().Name).Clients;
    }

    public static class GlobalHost
    {
        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();

        /// <summary>
        /// Für den Host (z. B. NancyHost.Map("/signalr", GlobalHost.HandleRequest)):
        /// GET …/events[?hub=Name] hält einen Server-Sent-Events-Strom offen,
        /// POST …/send?hub=Name&amp;method=Methode mit einem JSON-Array der Argumente ruft eine Hub-Methode auf.
        /// </summary>
        public static Task HandleRequest(HttpListenerContext context) => EventStream.HandleRequest(context);
    }

    public sealed class HubContext
    {
        internal HubContext(string hubName) { Clients = new HubConnectionContext(hubName); }

        public HubConnectionContext Clients { get; }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public sealed class ConnectionManager
    {
        internal ConnectionManager()
        {
        }

        public HubContext GetHubContext<T>() where T : Hub => GetHubContext(typeof(T).Name);

        internal HubContext GetHubContext(string hubName) => new HubContext(hubName);
    }
}
