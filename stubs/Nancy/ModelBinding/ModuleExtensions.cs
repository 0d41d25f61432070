// Stand-in für Nancy 2: Nancy.ModelBinding (this.Bind<T>() und this.Bind()).
// Bindet aus einem JSON-Body (Newtonsoft.Json, Eigenschaftsnamen ohne Beachtung der Groß-/Kleinschreibung),
// sonst aus Formularfeldern (application/x-www-form-urlencoded oder multipart/form-data).
using System;
using System.Dynamic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Nancy.ModelBinding
{
    public static class ModuleExtensions
    {
        public static T Bind<T>(this NancyModule module) => (T)Read(module.Request, typeof(T));

        /// <summary>Ohne Typ: ein dynamic, das bei der Zuweisung (Area a = this.Bind();) in den Zieltyp umgewandelt wird.</summary>
        public static dynamic Bind(this NancyModule module) => new BoundBody(module.Request);

        internal static object Read(Request request, Type type)
        {
            var text = BodyText(request);
            if (text.Trim().Length > 0 && !IsForm(request.ContentType))
            {
                try
                {
                    return JsonConvert.DeserializeObject(text, type);
                }
                catch (JsonException) when (type == typeof(string))
                {
                    return text;
                }
            }
            if (request.Form.Values.Count > 0)
                return JObject.FromObject(request.Form.Values).ToObject(type);
            if (type.IsValueType) return Activator.CreateInstance(type);
            return type.IsArray || type == typeof(string) || type.GetConstructor(Type.EmptyTypes) == null
                ? null
                : Activator.CreateInstance(type);
        }

        private static bool IsForm(string contentType) =>
            contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
            || contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase);

        private static string BodyText(Request request)
        {
            var body = (System.IO.MemoryStream)request.Body;
            return Encoding.UTF8.GetString(body.GetBuffer(), 0, (int)body.Length);
        }

        private sealed class BoundBody : DynamicObject
        {
            private readonly Request request;

            internal BoundBody(Request request) { this.request = request; }

            public override bool TryConvert(ConvertBinder binder, out object result)
            {
                result = Read(request, binder.Type);
                return true;
            }
        }
    }
}
