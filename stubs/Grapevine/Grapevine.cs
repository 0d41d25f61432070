// Stand-in für die Grapevine-4.x-REST-Bibliothek (nicht erhältlich): RestServer auf System.Net.HttpListener,
// Routen über [RestResource]/[RestRoute] mit Regex auf PathInfo. Geschrieben aus den Aufrufern
// (GrapeListener, TseResource, GetPrintersResponse, SerialPortRessource, GetRksvSignature, EcPaymentResponse).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Grapevine.Interfaces.Server;
using Grapevine.Server.Attributes;

namespace Grapevine.Shared
{
    public enum HttpMethod { ALL, GET, POST }

    public enum HttpStatusCode
    {
        BadRequest = 400,
        NotFound = 404
    }
}

namespace Grapevine.Interfaces.Server
{
    public interface IHttpRequest
    {
        /// <summary>Rumpf der Anfrage als Text.</summary>
        string Payload { get; }

        /// <summary>Pfad ohne Query, URL-dekodiert.</summary>
        string PathInfo { get; }

        string HttpMethod { get; }
    }

    public interface IHttpResponse
    {
        bool ResponseSent { get; }
        void AddHeader(string name, string value);
        void SendResponse(byte[] content);
    }

    public interface IHttpContext
    {
        IHttpRequest Request { get; }
        IHttpResponse Response { get; }
    }
}

namespace Grapevine.Server.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RestResource : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RestRoute : Attribute
    {
        public Shared.HttpMethod HttpMethod { get; set; } = Shared.HttpMethod.ALL;
        public string PathInfo { get; set; } = "^.*$";
    }
}

namespace Grapevine.Server
{
    public delegate void RoutingEventHandler(IHttpContext context);

    public static class HttpResponseExtensions
    {
        public static void SendResponse(this IHttpResponse response, string content)
        {
            response.SendResponse(Encoding.UTF8.GetBytes(content ?? string.Empty));
        }

        public static void SendResponse(this IHttpResponse response, Shared.HttpStatusCode status)
        {
            ((HttpResponse)response).SendStatus((int)status, status.ToString());
        }
    }

    internal sealed class HttpRequest : IHttpRequest
    {
        private readonly HttpListenerRequest _request;
        private string _payload;

        public HttpRequest(HttpListenerRequest request)
        {
            _request = request;
        }

        public string Payload
        {
            get
            {
                if (_payload == null)
                {
                    using (var reader = new StreamReader(_request.InputStream, _request.ContentEncoding ?? Encoding.UTF8))
                        _payload = reader.ReadToEnd();
                }
                return _payload;
            }
        }

        public string PathInfo => Uri.UnescapeDataString(_request.Url.AbsolutePath);

        public string HttpMethod => _request.HttpMethod;
    }

    internal sealed class HttpResponse : IHttpResponse
    {
        private readonly HttpListenerResponse _response;

        public HttpResponse(HttpListenerResponse response)
        {
            _response = response;
        }

        public bool ResponseSent { get; private set; }

        public void AddHeader(string name, string value)
        {
            _response.AddHeader(name, value);
        }

        public void SendResponse(byte[] content)
        {
            Send(200, content ?? new byte[0]);
        }

        internal void SendStatus(int code, string text)
        {
            Send(code, Encoding.UTF8.GetBytes(text));
        }

        private void Send(int code, byte[] content)
        {
            if (ResponseSent)
                return;
            ResponseSent = true;
            _response.StatusCode = code;
            _response.ContentLength64 = content.Length;
            _response.OutputStream.Write(content, 0, content.Length);
            _response.OutputStream.Close();
        }
    }

    internal sealed class HttpContext : IHttpContext
    {
        public HttpContext(HttpListenerContext context)
        {
            Request = new HttpRequest(context.Request);
            Response = new HttpResponse(context.Response);
        }

        public IHttpRequest Request { get; }
        public IHttpResponse Response { get; }
    }

    /// <summary>
    /// Eine Route: Methode einer [RestResource]-Klasse; je Aufruf eine neue Instanz.
    /// </summary>
    internal sealed class Route
    {
        public Shared.HttpMethod Method;
        public Regex Path;
        public MethodInfo Handler;

        public bool Matches(IHttpRequest request)
        {
            return (Method == Shared.HttpMethod.ALL || string.Equals(Method.ToString(), request.HttpMethod, StringComparison.OrdinalIgnoreCase))
                   && Path.IsMatch(request.PathInfo);
        }

        public void Invoke(IHttpContext context)
        {
            var target = Handler.IsStatic ? null : Activator.CreateInstance(Handler.DeclaringType);
            try
            {
                Handler.Invoke(target, new object[] { context });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
        }
    }

    public class Router
    {
        private List<Route> _routes;

        public event RoutingEventHandler BeforeRouting;

        /// <summary>
        /// Sucht alle [RestRoute]-Methoden der geladenen Assemblies. Die längeren (genaueren) Muster zuerst,
        /// damit z.B. ^/swissBitInitExternal vor ^/swissBitInit greift.
        /// </summary>
        internal void Scan()
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            var entry = Assembly.GetEntryAssembly();
            if (entry != null && !assemblies.Contains(entry))
                assemblies.Add(entry);

            var found = new List<Route>();
            foreach (var assembly in assemblies.Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }

                foreach (var type in types.Where(t => t.GetCustomAttributes(typeof(RestResource), false).Any()))
                foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                foreach (RestRoute attribute in method.GetCustomAttributes(typeof(RestRoute), false))
                    found.Add(new Route { Method = attribute.HttpMethod, Path = new Regex(attribute.PathInfo), Handler = method });
            }
            _routes = found.OrderByDescending(r => r.Path.ToString().Length).ToList();
        }

        /// <summary>
        /// Ruft die passenden Routen der Reihe nach auf, bis eine geantwortet hat.
        /// </summary>
        internal void Route(IHttpContext context)
        {
            BeforeRouting?.Invoke(context);

            foreach (var route in _routes.Where(r => r.Matches(context.Request)))
            {
                route.Invoke(context);
                if (context.Response.ResponseSent)
                    return;
            }

            if (!context.Response.ResponseSent)
                context.Response.SendResponse(Shared.HttpStatusCode.NotFound);
        }
    }

    public class RestServer
    {
        private HttpListener _listener;
        private Thread _thread;

        public string Host { get; set; } = "localhost";
        public string Port { get; set; } = "1234";
        public Router Router { get; } = new Router();

        public void Start()
        {
            Router.Scan();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://" + Host + ":" + Port + "/");
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "Grapevine" };
            _thread.Start();
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            listener?.Close();
        }

        private void Listen()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext raw;
                try
                {
                    raw = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                Task.Run(() => Handle(raw));
            }
        }

        private void Handle(HttpListenerContext raw)
        {
            var context = new HttpContext(raw);
            try
            {
                Router.Route(context);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                ((HttpResponse)context.Response).SendStatus(500, e.Message);
            }
        }
    }
}
