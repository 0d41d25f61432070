using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace PrisaLor.Utility
{
    /// <summary>
    /// Online-Prüfungen beim Lizenzserver (Adresse: "LicenseServer" in kasse.settings.json).
    /// Eine Freigabe müsste mit dem Schlüsselalgorithmus des Herstellers geprüft werden, der nicht im
    /// Quelltext steht: keine Antwort des Servers gibt frei; Ablehnung, Fehler oder Antwort ergeben false.
    /// </summary>
    public static class InternetLicenseCheckup
    {
        public static async Task<bool> CheckDatevLicenseAsync(string clientId = null, string invoiceId = null)
        {
            await Task.Run(() => Ask("/BLGEN/actions/checkDatevLicense.php?code=" + GenerateRate.DatevKey() +
                                     "&clientId=" + Uri.EscapeDataString(clientId ?? string.Empty) +
                                     "&invoiceId=" + Uri.EscapeDataString(invoiceId ?? string.Empty)));
            return false;
        }

        /// <summary>
        /// GET an den Lizenzserver; liefert den Antworttext oder null (abgelehnt, nicht erreichbar).
        /// </summary>
        internal static string Ask(string pathAndQuery)
        {
            try
            {
                var request = (HttpWebRequest) WebRequest.Create(Program.Settings.LicenseServer.TrimEnd('/') + pathAndQuery);
                request.Method = "GET";
                request.Timeout = 10000;
                using (var response = (HttpWebResponse) request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream() ?? Stream.Null))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
