// Stand-in für Nancy 2: Nancy.Extensions (hier nur intern: Zerlegen von Formular- und multipart-Bodies für Request.Files
// und die Formularbindung). Die Aufrufer importieren den Namensraum nur.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nancy.Extensions
{
    internal static class BodyParser
    {
        /// <summary>Füllt form und files aus dem Body, je nach Content-Type.</summary>
        internal static void Parse(string contentType, byte[] body, DynamicDictionary form, List<HttpFile> files)
        {
            contentType = contentType ?? string.Empty;
            if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                ParsePairs(Encoding.UTF8.GetString(body), form);
            else if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                var b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
                if (b < 0) return;
                var boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Split(';')[0].Trim('"', ' '));
                var pos = IndexOf(body, boundary, 0);
                while (pos >= 0)
                {
                    var start = pos + boundary.Length + 2; // hinter "--boundary\r\n"
                    var next = IndexOf(body, boundary, start);
                    if (next < 0 || start >= body.Length) break;
                    var headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                    if (headerEnd < 0 || headerEnd > next) break;
                    var headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                    var dataStart = headerEnd + 4;
                    var data = new byte[Math.Max(0, next - 2 - dataStart)]; // ohne "\r\n" vor der Grenze
                    Array.Copy(body, dataStart, data, 0, data.Length);
                    var name = HeaderParameter(headers, "name");
                    var fileName = HeaderParameter(headers, "filename");
                    if (fileName != null) files.Add(new HttpFile(fileName, new MemoryStream(data)));
                    else if (name != null) form.Add(name, Encoding.UTF8.GetString(data));
                    pos = next;
                }
            }
        }

        /// <summary>Zerlegt "a=1&amp;b=2" (Query oder Formular) in das Wörterbuch.</summary>
        internal static void ParsePairs(string text, DynamicDictionary target)
        {
            foreach (var pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                var eq = pair.IndexOf('=');
                target.Add(Decode(eq < 0 ? pair : pair.Substring(0, eq)), eq < 0 ? string.Empty : Decode(pair.Substring(eq + 1)));
            }
        }

        private static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        private static string HeaderParameter(string headers, string key)
        {
            foreach (var part in headers.Split(';', '\r', '\n'))
            {
                var p = part.Trim();
                if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(key.Length + 1).Trim('"');
            }
            return null;
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int start)
        {
            for (var i = start; i <= haystack.Length - needle.Length; i++)
            {
                var j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
