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
        public static bool PrintToHttp(this PrintRequest request, string host)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create($"http://{host.Replace("::1", "localhost")}:8005/print");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(request));
                }

                using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
                using (var streamReader = new StreamReader(response.GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException ex)
            {
                Console.WriteLine("Druck an " + host + " fehlgeschlagen: " + ex.Message);
                return false;
            }
        }
    }
}
