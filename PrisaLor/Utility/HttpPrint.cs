using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using PrisaLor.Containers;

namespace PrisaLor.Utility
{
    public static class HttpPrint
    {
        /// <summary>
        /// Schickt einen Druckauftrag an den Geräte-Listener (POST http://host:8005/print).
        /// Liefert false, wenn der Listener nicht erreichbar ist oder den Auftrag ablehnt.
        /// </summary>
        public static bool PrintToHttp(this PrintRequest request, string host) => PostToListener(request, host, "print", "Druck") != null;

        /// <summary>
        /// Schickt ein Objekt als JSON an eine Route des Geräte-Listeners (POST http://host:8005/route) und liefert die
        /// Antwort; null (und die Logzeile "what an host fehlgeschlagen"), wenn der Listener nicht erreichbar ist
        /// oder den Auftrag ablehnt.
        /// </summary>
        internal static string PostToListener(object toSend, string host, string route, string what)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create($"http://{host.Replace("::1", "localhost")}:8005/{route}");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(toSend));
                }

                using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                Console.WriteLine(what + " an " + host + " fehlgeschlagen: " + ex.Message);
                return null;
            }
        }
    }
}
