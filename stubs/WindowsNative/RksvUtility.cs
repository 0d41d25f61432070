// Stand-in für die RKSV-Signaturkarte aus "WindowsNative" (österreichische Registrierkassen-Signatur über eine
// Smartcard; Herstellerbibliothek, nicht erhältlich), geschrieben aus dem Aufrufer GetRksvSignature (001, im 014-Build).
// Schlichtes Gerät: es steckt keine Signaturkarte. InitializeCard meldet das (false), Belege werden nicht signiert,
// die Ersteinrichtung bleibt inaktiv. Den AES-Schlüssel für den Umsatzzähler erzeugt GetAesSet wirklich (Software).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WindowsNative.Model;

namespace WindowsNative.Model
{
    public class RksvInfo
    {
        public string RegisterName { get; set; }
        public string AesKey { get; set; }
        public string AesChecksum { get; set; }
        public string ReceiptPrefix { get; set; }
        public string Pin { get; set; }
        public long Turnover { get; set; }
        public int LastReceiptId { get; set; }
        public string Cin { get; set; }
        public string Uid { get; set; }
        public string Certificate { get; set; }
        public string CertificateSerialNumber { get; set; }
        public string CertificatePublicKey { get; set; }
        public string FirstDamagedReceiptSignature { get; set; }
        public string LastDamagedReceiptSignature { get; set; }
        public string DeviceDamagedStartDate { get; set; }
        public bool AwaitingCollectionReceipt { get; set; }
        public bool IsActive { get; set; }
        public string LastSignature { get; set; }
        public bool TrainingMode { get; set; }
        public bool StartReceiptPrinted { get; set; }
    }
}

namespace WindowsNative
{
    public class RksvUtility
    {
        private static RksvInfo _info;

        /// <summary>Ist die Kasse (nach der Startprüfung) eingerichtet?</summary>
        public static bool IsSet => _info != null;

        public static void RegularStartupCheck(RksvInfo info)
        {
            _info = info;
        }

        /// <summary>Steckt eine Signaturkarte? Hier nie.</summary>
        public static bool InitializeCard()
        {
            return false;
        }

        /// <summary>Signiert einen Beleg; ohne Karte nicht möglich.</summary>
        public static bool CreateReceiptSignature(int kindOfReceipt, long[] amounts)
        {
            return false;
        }

        public static string GetOcrCode() => string.Empty;
        public static byte[] GetQrData() => new byte[0];
        public static string GetReceiptNumber() => _info?.LastReceiptId.ToString() ?? string.Empty;
        public static string GetDepLogSignature() => string.Empty;
        public static string GetKingOfReceiptAsString(int kindOfReceipt) => kindOfReceipt.ToString();
        public static long GetTurnover() => _info?.Turnover ?? 0;
        public static string GetMachineReadableCode() => string.Empty;
        public static string GetLastSignature() => _info?.LastSignature ?? string.Empty;

        /// <summary>Ersteinrichtung: ohne Karte bleibt die Kasse inaktiv.</summary>
        public static RksvInfo FirstrunSetup(string registerId, string aesKey, string aesChecksum, string pin, string receiptPrefix)
        {
            return new RksvInfo
            {
                RegisterName = registerId,
                AesKey = aesKey,
                AesChecksum = aesChecksum,
                Pin = pin,
                ReceiptPrefix = receiptPrefix,
                IsActive = false
            };
        }

        /// <summary>Neuer AES-256-Schlüssel (Base64) und seine Prüfsumme (SHA-256 des Base64-Texts, erste 3 Bytes, Base64 ohne '=').</summary>
        public static KeyValuePair<string, string> GetAesSet()
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            var keyText = Convert.ToBase64String(key);
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(keyText));
                return new KeyValuePair<string, string>(keyText, Convert.ToBase64String(hash.Take(3).ToArray()).TrimEnd('='));
            }
        }
    }
}
