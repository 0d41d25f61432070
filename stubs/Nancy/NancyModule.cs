// Stand-in für Nancy 2: NancyModule (Routen-Registrierung Get/Post/Put, Request, Response, View, After).
// Geschrieben nach den Aufrufern in PrisaLor. Der Self-Host (Nancy.Hosting.Self.NancyHost) legt jedes Modul beim Start
// einmal an (Routentabelle) und für jede Anfrage neu, wie Nancy es tut.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nancy.Responses.Negotiation;

namespace Nancy
{
    public abstract class NancyModule
    {
        internal readonly List<Route> Routes = new List<Route>();
        internal NancyContext Context;

        protected NancyModule()
        {
            Response = new ResponseFormatter();
            View = new ViewRenderer();
        }

        public Request Request => Context?.Request;

        public IResponseFormatter Response { get; }

        public ViewRenderer View { get; }

        public AfterPipeline After { get; set; } = new AfterPipeline();

        public void Get(string path, Func<dynamic, object> action) => Add("GET", path, a => Task.FromResult(action(a)));
        public void Get<T>(string path, Func<dynamic, T> action) => Add("GET", path, a => Task.FromResult<object>(action(a)));
        public void Get(string path, Func<dynamic, Task<object>> action) => Add("GET", path, action);
        public void Get<T>(string path, Func<dynamic, Task<T>> action) => Add("GET", path, a => Box(action(a)));

        public void Post(string path, Func<dynamic, object> action) => Add("POST", path, a => Task.FromResult(action(a)));
        public void Post<T>(string path, Func<dynamic, T> action) => Add("POST", path, a => Task.FromResult<object>(action(a)));
        public void Post(string path, Func<dynamic, Task<object>> action) => Add("POST", path, action);
        public void Post<T>(string path, Func<dynamic, Task<T>> action) => Add("POST", path, a => Box(action(a)));

        public void Put(string path, Func<dynamic, object> action) => Add("PUT", path, a => Task.FromResult(action(a)));
        public void Put<T>(string path, Func<dynamic, T> action) => Add("PUT", path, a => Task.FromResult<object>(action(a)));
        public void Put(string path, Func<dynamic, Task<object>> action) => Add("PUT", path, action);
        public void Put<T>(string path, Func<dynamic, Task<T>> action) => Add("PUT", path, a => Box(action(a)));

        private static async Task<object> Box<T>(Task<T> task) => task == null ? null : (object)await task;

        private void Add(string method, string path, Func<object, Task<object>> action) =>
            Routes.Add(new Route(method, path, action));
    }

    /// <summary>Eine registrierte Route: Methode, Muster ({name} fängt ein Segment), Delegat.</summary>
    internal sealed class Route
    {
        internal Route(string method, string path, Func<object, Task<object>> action)
        {
            Method = method;
            Path = path;
            Segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            Action = action;
        }

        internal string Method { get; }
        internal string Path { get; }
        internal string[] Segments { get; }
        internal Func<object, Task<object>> Action { get; }

        /// <summary>Vergleicht ohne Beachtung der Groß-/Kleinschreibung; liefert die Zahl fester Segmente oder -1.</summary>
        internal int Match(string[] requestSegments, DynamicDictionary captures)
        {
            if (requestSegments.Length != Segments.Length) return -1;
            var literals = 0;
            for (var i = 0; i < Segments.Length; i++)
            {
                var s = Segments[i];
                if (s.Length > 2 && s[0] == '{' && s[s.Length - 1] == '}')
                    captures?.Add(s.Substring(1, s.Length - 2), requestSegments[i]);
                else if (string.Equals(s, requestSegments[i], StringComparison.OrdinalIgnoreCase)) literals++;
                else return -1;
            }
            return literals;
        }
    }

    public sealed class NancyContext
    {
        internal NancyContext(Request request) { Request = request; }

        public Request Request { get; }

        public Response Response { get; internal set; }
    }

    /// <summary>Nach-Haken eines Moduls (After += async ctx => ...), läuft nach der Route, bevor die Antwort geschrieben wird.</summary>
    public sealed class AfterPipeline
    {
        internal readonly List<Func<NancyContext, Task>> Items = new List<Func<NancyContext, Task>>();

        public static AfterPipeline operator +(AfterPipeline pipeline, Func<NancyContext, Task> item)
        {
            pipeline.Items.Add(item);
            return pipeline;
        }
    }

    /// <summary>View["Name"]: liefert einen Negotiator, den der Host als Datei aus dem Views-Ordner ausliefert.</summary>
    public sealed class ViewRenderer
    {
        public Negotiator this[string viewName] => new Negotiator(viewName);
    }
}
