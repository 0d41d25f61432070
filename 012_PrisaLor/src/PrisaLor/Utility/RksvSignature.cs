using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using IxnoNo;
using IxnoNo.Wrappers;
using Newtonsoft.Json;

namespace PrisaLor.Utility
{
    public static class RksvSignature
    {
        /// <summary>
        /// Lässt einen RKSV-Beleg vom Geräte-Listener signieren (POST http://host:8005/rksv mit RksvWrapper).
        /// Key = Belegart, Value = Umsätze je Steuersatz in Cent. Ohne Signatur (Karte fehlt, Listener nicht
        /// erreichbar) kommt eine leere Antwort zurück, deren OcrCode leer ist.
        /// </summary>
        public static RksvSignatureResponse RksvFromHttp(KeyValuePair<int, long[]> signatureCreationData, Config config, string host)
        {
            var response = HttpSend(new RksvWrapper { ServerConfig = config, SignatureCreationData = signatureCreationData }, host, "rksv");
            return JsonConvert.DeserializeObject<RksvSignatureResponse>(response ?? "") ?? new RksvSignatureResponse();
        }

        /// <summary>
        /// Aktiviert die Signatureinheit (POST http://host:8005/ActivateRksv) und liefert ihre Daten.
        /// </summary>
        public static RksvInfoWrapper RksvInfoFromHttp(ActivateRksvWrapper activation, string host)
        {
            var response = HttpSend(activation, host, "ActivateRksv");
            return JsonConvert.DeserializeObject<RksvInfoWrapper>(response ?? "") ?? new RksvInfoWrapper();
        }

        static string HttpSend(object toSend, string host, string route)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create($"http://{host.Replace("::1", "localhost")}:8005/{route}");
                request.ContentType = "application/json";
                request.Method = "POST";
                using (var streamWriter = new StreamWriter(request.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(toSend));
                }

                using (var streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    return streamReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                Console.WriteLine("RKSV an " + host + " fehlgeschlagen: " + ex.Message);
                return null;
            }
        }
    }
}
