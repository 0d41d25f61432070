// Stand-in für ASP.NET SignalR 2: Microsoft.AspNet.SignalR.Hubs (HubConnectionContext mit Clients.All als dynamic)
// und die Zustellung an verbundene Seiten als Server-Sent Events statt der SignalR-Transporte.
// Jeder Aufruf Clients.All.M(a, b) wird an jeden offenen Strom geschrieben als
//   event: M
//   data: {"hub":"LevelDetail","method":"M","args":[a,b]}
// Eine Seite hört mit new EventSource("/signalr/events?hub=LevelDetail").addEventListener("Refresh", e => …).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public sealed class HubConnectionContext
    {
        internal HubConnectionContext(string hubName) { All = new ClientProxy(hubName); }

        public dynamic All { get; }
    }

    internal sealed class ClientProxy : DynamicObject
    {
        private readonly string hubName;

        internal ClientProxy(string hubName) { this.hubName = hubName; }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            EventStream.Publish(hubName, binder.Name, args);
            result = Task.FromResult(0);
            return true;
        }
    }

    internal static class EventStream
    {
        private sealed class Subscriber
        {
            internal string Hub;
            internal readonly BlockingCollection<string> Queue = new BlockingCollection<string>();
        }

        private static readonly ConcurrentDictionary<Subscriber, bool> Subscribers = new ConcurrentDictionary<Subscriber, bool>();

        internal static void Publish(string hub, string method, object[] args)
        {
            var message = $"event: {method}\ndata: {JsonConvert.SerializeObject(new { hub, method, args })}\n\n";
            foreach (var subscriber in Subscribers.Keys)
                if (subscriber.Hub == null || string.Equals(subscriber.Hub, hub, StringComparison.OrdinalIgnoreCase))
                    subscriber.Queue.Add(message);
        }

        internal static async Task HandleRequest(HttpListenerContext context)
        {
            var last = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
            var hub = context.Request.QueryString["hub"];
            if (last.Equals("events", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "GET")
                await Task.Factory.StartNew(() => Serve(context, hub), TaskCreationOptions.LongRunning);
            else if (last.Equals("send", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "POST")
                Invoke(context, hub, context.Request.QueryString["method"]);
            else
                Reply(context.Response, 404, "text/plain", "");
        }

        /// <summary>Hält den Strom offen, bis die Seite ihn schließt; alle 15 s ein Kommentar, damit Abbrüche auffallen.</summary>
        private static void Serve(HttpListenerContext context, string hub)
        {
            var subscriber = new Subscriber { Hub = hub };
            var response = context.Response;
            response.ContentType = "text/event-stream";
            response.Headers["Cache-Control"] = "no-cache";
            response.SendChunked = true;
            Subscribers[subscriber] = true;
            try
            {
                var output = response.OutputStream;
                var message = ": verbunden\n\n";
                while (true)
                {
                    var bytes = Encoding.UTF8.GetBytes(message);
                    output.Write(bytes, 0, bytes.Length);
                    output.Flush();
                    if (!subscriber.Queue.TryTake(out message, 15000)) message = ": ping\n\n";
                }
            }
            catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException)
            {
                // Seite hat die Verbindung geschlossen.
            }
            finally
            {
                Subscribers.TryRemove(subscriber, out _);
                try { response.Abort(); } catch (Exception) { }
            }
        }

        /// <summary>Ruft hub.method(args) auf einer neuen Hub-Instanz auf (wie ein SignalR-Client den Server aufruft).</summary>
        private static void Invoke(HttpListenerContext context, string hubName, string methodName)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var args = string.IsNullOrWhiteSpace(body) ? new JArray() : JArray.Parse(body);
            var hubType = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types)
                .FirstOrDefault(t => !t.IsAbstract && typeof(Hub).IsAssignableFrom(t)
                                     && string.Equals(t.Name, hubName, StringComparison.OrdinalIgnoreCase));
            var method = hubType?.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase)
                                                                   && m.GetParameters().Length == args.Count);
            if (method == null)
            {
                Reply(context.Response, 404, "text/plain", $"{hubName}.{methodName}/{args.Count} unbekannt");
                return;
            }
            try
            {
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray();
                var result = method.Invoke(Activator.CreateInstance(hubType), values);
                Reply(context.Response, 200, "application/json; charset=utf-8",
                    method.ReturnType == typeof(void) ? "null" : JsonConvert.SerializeObject(result));
            }
            catch (Exception e)
            {
                Reply(context.Response, 500, "text/plain; charset=utf-8", (e.InnerException ?? e).ToString());
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
