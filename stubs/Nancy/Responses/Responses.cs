// Stand-in für Nancy 2: JsonResponse/TextResponse (Nancy.Responses) und Negotiator (Nancy.Responses.Negotiation).
// JSON wird mit Newtonsoft.Json geschrieben.
using System.Text;
using Nancy.Json;

namespace Nancy.Responses
{
    public class JsonResponse : Response
    {
        public JsonResponse(object model)
        {
            ContentType = "application/json; charset=utf-8";
            Contents = stream =>
            {
                var bytes = Encoding.UTF8.GetBytes(JsonSerialization.Serialize(model));
                stream.Write(bytes, 0, bytes.Length);
            };
        }
    }

    public class TextResponse : Response
    {
        public TextResponse(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            ContentType = "text/plain; charset=utf-8";
            Contents = stream => stream.Write(bytes, 0, bytes.Length);
        }
    }
}

namespace Nancy.Responses.Negotiation
{
    /// <summary>Ergebnis von View["Name"]; der Host sucht die Datei im Views-Ordner und liefert sie als HTML.</summary>
    public class Negotiator
    {
        internal Negotiator(string viewName) { ViewName = viewName; }

        internal string ViewName { get; }
    }
}
