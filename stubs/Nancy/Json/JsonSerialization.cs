// Stand-in für Nancy 2: Nancy.Json (hier nur intern: JSON-Ausgabe über Newtonsoft.Json für AsJson und für
// Routen, die Objekte oder Arrays zurückgeben). Die Aufrufer importieren den Namensraum nur.
using Newtonsoft.Json;

namespace Nancy.Json
{
    internal static class JsonSerialization
    {
        internal static string Serialize(object model) => JsonConvert.SerializeObject(model);
    }
}
