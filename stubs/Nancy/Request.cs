// Stand-in für Nancy 2: Request (Query als dynamic mit .Value, Body, Files, UserHostAddress), HttpFile,
// DynamicDictionary/DynamicDictionaryValue (Query und Routen-Captures, ohne Beachtung der Groß-/Kleinschreibung).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;

namespace Nancy
{
    public class Request
    {
        internal Request(DynamicDictionary query, DynamicDictionary form,
            MemoryStream body, IEnumerable<HttpFile> files, string contentType, string userHostAddress)
        {
            Query = query;
            Form = form;
            Body = body;
            Files = files;
            ContentType = contentType ?? string.Empty;
            UserHostAddress = userHostAddress;
        }

        internal DynamicDictionary Form { get; }
        internal string ContentType { get; }

        public dynamic Query { get; }

        public Stream Body { get; }

        public IEnumerable<HttpFile> Files { get; }

        public string UserHostAddress { get; }
    }

    /// <summary>Hochgeladene Datei aus einem multipart/form-data-Body.</summary>
    public class HttpFile
    {
        internal HttpFile(string name, Stream value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public Stream Value { get; }
    }

    public class DynamicDictionary : DynamicObject
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal DynamicDictionary()
        {
        }

        internal void Add(string name, string value) => Values[name] = value;

        public dynamic this[string name] => new DynamicDictionaryValue(Values.TryGetValue(name, out var v) ? v : null);

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this[binder.Name];
            return true;
        }
    }

    /// <summary>Ein Wert aus Query oder Route; .Value ist der rohe String (oder null, wenn er fehlt).</summary>
    public class DynamicDictionaryValue : DynamicObject
    {
        internal DynamicDictionaryValue(string value) { Value = value; }

        public object Value { get; }

        public static implicit operator string(DynamicDictionaryValue value) => (string)value.Value;

        public static implicit operator int(DynamicDictionaryValue value) => int.Parse((string)value.Value);

        public override string ToString() => (string)Value;
    }
}
