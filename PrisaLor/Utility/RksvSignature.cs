using System.Collections.Generic;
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
            var response = HttpPrint.PostToListener(new RksvWrapper { ServerConfig = config, SignatureCreationData = signatureCreationData }, host, "rksv", "RKSV");
            return JsonConvert.DeserializeObject<RksvSignatureResponse>(response ?? "") ?? new RksvSignatureResponse();
        }

        /// <summary>
        /// Aktiviert die Signatureinheit (POST http://host:8005/ActivateRksv) und liefert ihre Daten.
        /// </summary>
        public static RksvInfoWrapper RksvInfoFromHttp(ActivateRksvWrapper activation, string host)
        {
            var response = HttpPrint.PostToListener(activation, host, "ActivateRksv", "RKSV");
            return JsonConvert.DeserializeObject<RksvInfoWrapper>(response ?? "") ?? new RksvInfoWrapper();
        }
    }
}
