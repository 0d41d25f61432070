using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using IxnoNo;
using IxnoNo.Wrappers;
using Newtonsoft.Json;

namespace PrisaLor.Utility
{
    /// <summary>
    /// RKSV-Signatur über den Geräte-Listener (host:8005): /rksv signiert einen Beleg, /ActivateRksv richtet die Signaturkarte ein.
    /// </summary>
    public static class RksvSignature
    {
        /// <summary>
        /// Signiert einen Beleg (Key = Belegart, Value = Umsätze je Steuersatz). Ohne Signatur bleiben alle Felder leer.
        /// </summary>
        public static RksvSignatureResponse RksvFromHttp(KeyValuePair<int, long[]> signatureCreationData, Config config, string host)
        {
            var wrapper = new RksvWrapper { ServerConfig = config, SignatureCreationData = signatureCreationData };
            return JsonConvert.DeserializeObject<RksvSignatureResponse>(HttpSend(wrapper, $"http://{host.Replace("::1", "localhost")}:8005/rksv"))
                   ?? new RksvSignatureResponse();
        }

        /// <summary>
        /// Aktiviert die Signaturkarte und liefert ihre Daten (CIN, Zertifikat, AES-Schlüssel ...).
        /// </summary>
        public static RksvInfoWrapper RksvInfoFromHttp(ActivateRksvWrapper activation, string host)
        {
            return JsonConvert.DeserializeObject<RksvInfoWrapper>(HttpSend(activation, $"http://{host.Replace("::1", "localhost")}:8005/ActivateRksv"));
        }

        private static string HttpSend(object toSend, string requestUrl)
        {
            var request = (HttpWebRequest)WebRequest.Create(requestUrl);
            request.ContentType = "application/json";
            request.Method = "POST";
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(JsonConvert.SerializeObject(toSend));
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var streamReader = new StreamReader(response.GetResponseStream() ?? throw new InvalidOperationException()))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
