// Stand-in für Nancy 2: Nancy.Hosting.Self.NancyHost, ein Self-Host auf System.Net.HttpListener.
// Start() legt jedes NancyModule der geladenen Assemblies einmal an (Routentabelle; die Konstruktoren laufen also beim
// Start) und für jede Anfrage ein neues Exemplar des Moduls, dessen Route passt (wie Nancy). Dazu: statische Ordner
// (MapStaticFolder), eigene Handler unter einem Pfad (Map, z. B. für die SignalR-Ereignisse), Views aus dem Ordner Views.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Nancy.Extensions;
using Nancy.Responses;
using Nancy.Responses.Negotiation;

namespace Nancy.Hosting.Self
{
    public class NancyHost : IDisposable
    {
        private static readonly string[] ViewExtensions = { ".html", ".htm", ".sshtml", ".cshtml" };

        private readonly HttpListener listener = new HttpListener();
        private readonly string basePath;
        private readonly List<KeyValuePair<string, Func<HttpListenerContext, Task>>> handlers =
            new List<KeyValuePair<string, Func<HttpListenerContext, Task>>>();
        private readonly List<KeyValuePair<string, string>> staticFolders = new List<KeyValuePair<string, string>>();
        private readonly List<RouteEntry> routes = new List<RouteEntry>();

        /// <summary>Lauscht auf den angegebenen Adressen; "localhost" wird wie bei Nancy zu "+" (alle Schnittstellen).</summary>
        public NancyHost(params Uri[] baseUris)
        {
            foreach (var uri in baseUris)
            {
                var host = uri.IsLoopback && uri.Host == "localhost" ? "+" : uri.Host;
                listener.Prefixes.Add($"{uri.Scheme}://{host}:{uri.Port}{uri.AbsolutePath.TrimEnd('/')}/");
            }
            basePath = baseUris.Length > 0 ? baseUris[0].AbsolutePath.TrimEnd('/') : string.Empty;
        }

        /// <summary>Ordner der Views (View["Name"] → Name.html/.htm/.sshtml/.cshtml darin, auch in Unterordnern).</summary>
        public string ViewsFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Views");

        /// <summary>Liefert GET urlPrefix/datei aus dem ersten der Ordner, der die Datei hat.</summary>
        public void MapStaticFolder(string urlPrefix, params string[] folders)
        {
            foreach (var folder in folders)
                staticFolders.Add(new KeyValuePair<string, string>(Normalize(urlPrefix), folder));
        }

        /// <summary>Übergibt jede Anfrage unter urlPrefix roh an handler (er schreibt und schließt die Antwort selbst).</summary>
        public void Map(string urlPrefix, Func<HttpListenerContext, Task> handler) =>
            handlers.Add(new KeyValuePair<string, Func<HttpListenerContext, Task>>(Normalize(urlPrefix), handler));

        public void Start()
        {
            BuildRouteTable();
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            if (listener.IsListening) listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private static string Normalize(string prefix) => "/" + prefix.Trim('/');

        private static bool Under(string path, string prefix) =>
            path.Equals(prefix, StringComparison.OrdinalIgnoreCase)
            || path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);

        private void BuildRouteTable()
        {
            var nancy = typeof(NancyModule).Assembly.GetName().Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly.GetReferencedAssemblies().All(a => a.Name != nancy)) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var type in types.Where(t => !t.IsAbstract && typeof(NancyModule).IsAssignableFrom(t)))
                {
                    var module = CreateModule(type);
                    for (var i = 0; i < module.Routes.Count; i++)
                        routes.Add(new RouteEntry(type, module.Routes[i], module.Routes.Take(i).Count(r => Same(r, module.Routes[i]))));
                }
            }
        }

        private static bool Same(Route a, Route b) => a.Method == b.Method && a.Path == b.Path;

        private static NancyModule CreateModule(Type type)
        {
            try
            {
                return (NancyModule)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException($"Modul {type.FullName} ließ sich nicht anlegen: {e.InnerException?.Message}", e.InnerException);
            }
        }

        private async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) when (!listener.IsListening) { return; }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (basePath.Length > 0 && path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    path = path.Substring(basePath.Length);
                foreach (var handler in handlers)
                {
                    if (!Under(path, handler.Key)) continue;
                    await handler.Value(context);
                    return;
                }
                if (context.Request.HttpMethod == "GET" && ServeStatic(context, path)) return;
                Write(context.Response, await Dispatch(context, path));
            }
            catch (Exception e)
            {
                try { Write(context.Response, new TextResponse(e.ToString()) { StatusCode = HttpStatusCode.InternalServerError }); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private bool ServeStatic(HttpListenerContext context, string path)
        {
            foreach (var entry in staticFolders)
            {
                if (!path.StartsWith(entry.Key + "/", StringComparison.OrdinalIgnoreCase)) continue;
                var root = Path.GetFullPath(entry.Value).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var relative = Uri.UnescapeDataString(path.Substring(entry.Key.Length + 1));
                var file = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
                if (!file.StartsWith(root, StringComparison.Ordinal) || !File.Exists(file)) continue;
                var bytes = File.ReadAllBytes(file);
                Write(context.Response, new Response { ContentType = MimeType(file), Contents = s => s.Write(bytes, 0, bytes.Length) });
                return true;
            }
            return false;
        }

        private async Task<Response> Dispatch(HttpListenerContext listenerContext, string path)
        {
            var method = listenerContext.Request.HttpMethod;
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            RouteEntry best = null;
            var bestScore = -1;
            var pathKnown = false;
            foreach (var entry in routes)
            {
                var score = entry.Route.Match(segments, null);
                if (score < 0) continue;
                pathKnown = true;
                if (!string.Equals(entry.Route.Method, method, StringComparison.OrdinalIgnoreCase) || score <= bestScore) continue;
                best = entry;
                bestScore = score;
            }
            if (best == null) return new Response { StatusCode = pathKnown ? (HttpStatusCode)405 : HttpStatusCode.NotFound };

            var module = CreateModule(best.ModuleType);
            var route = module.Routes.Where(r => Same(r, best.Route)).Skip(best.Occurrence).First();
            var captures = new DynamicDictionary();
            route.Match(segments, captures);
            var context = new NancyContext(BuildRequest(listenerContext));
            module.Context = context;

            var pending = route.Action(captures);
            context.Response = await ToResponse(pending == null ? null : await pending);
            foreach (var after in module.After.Items) await after(context);
            return context.Response;
        }

        private static Request BuildRequest(HttpListenerContext context)
        {
            var body = new MemoryStream();
            if (context.Request.HasEntityBody) context.Request.InputStream.CopyTo(body);
            body.Position = 0;
            var query = new DynamicDictionary();
            BodyParser.ParsePairs(context.Request.Url.Query.TrimStart('?'), query);
            var form = new DynamicDictionary();
            var files = new List<HttpFile>();
            BodyParser.Parse(context.Request.ContentType, body.ToArray(), form, files);
            return new Request(query, form, body, files, context.Request.ContentType,
                context.Request.RemoteEndPoint?.Address.ToString());
        }

        /// <summary>Wandelt das Ergebnis einer Route um, wie Nancy: Response, View, Statuscode, int, string, sonst JSON.</summary>
        private async Task<Response> ToResponse(object result)
        {
            if (result is Task task)
            {
                await task;
                var property = task.GetType().IsGenericType ? task.GetType().GetProperty("Result") : null;
                return await ToResponse(property == null || property.PropertyType.Name == "VoidTaskResult" ? null : property.GetValue(task));
            }
            switch (result)
            {
                case null: return new Response();
                case Response response: return response;
                case Negotiator negotiator: return RenderView(negotiator.ViewName);
                case HttpStatusCode statusCode: return statusCode;
                case int statusCode: return statusCode;
                case string text: return text;
                default: return new JsonResponse(result);
            }
        }

        private Response RenderView(string name)
        {
            var file = Directory.Exists(ViewsFolder)
                ? Directory.EnumerateFiles(ViewsFolder, "*", SearchOption.AllDirectories)
                    .Where(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)
                                || ViewExtensions.Contains(Path.GetExtension(f).ToLowerInvariant())
                                && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f.Length).FirstOrDefault()
                : null;
            if (file == null) throw new FileNotFoundException($"View '{name}' nicht gefunden in {ViewsFolder}");
            return File.ReadAllText(file, Encoding.UTF8);
        }

        private static void Write(HttpListenerResponse target, Response response)
        {
            using (var buffer = new MemoryStream())
            {
                response.Contents?.Invoke(buffer);
                target.StatusCode = (int)response.StatusCode;
                target.ContentType = response.ContentType;
                target.ContentLength64 = buffer.Length;
                buffer.Position = 0;
                buffer.CopyTo(target.OutputStream);
            }
            target.OutputStream.Close();
        }

        private static string MimeType(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".svg": return "image/svg+xml";
                case ".ico": return "image/x-icon";
                case ".css": return "text/css";
                case ".js": return "application/javascript";
                case ".htm": case ".html": return "text/html; charset=utf-8";
                case ".json": return "application/json";
                case ".csv": case ".txt": return "text/plain; charset=utf-8";
                case ".pdf": return "application/pdf";
                case ".xml": return "application/xml";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }

        private sealed class RouteEntry
        {
            internal RouteEntry(Type moduleType, Route route, int occurrence)
            {
                ModuleType = moduleType;
                Route = route;
                Occurrence = occurrence;
            }

            internal Type ModuleType { get; }
            internal Route Route { get; }
            internal int Occurrence { get; }
        }
    }
}
