// Stand-in für die RKSV-Signaturkarte aus "WindowsNative" (österreichische Registrierkassen-Signatur über eine
// Smartcard; Herstellerbibliothek, nicht erhältlich), geschrieben aus dem Aufrufer GetRksvSignature (PosDeviceListener)
// und den Lesern seiner Antworten (PrisaLor Rksv/FiscalModule). Schlichte Signaturkarte in Software: die Karte ist die Datei
// in der Umgebungsvariablen RKSV_CARD (ECDSA-P-256-Schlüssel, selbst ausgestelltes Zertifikat, letzte Signatur der
// Kette); sie wird beim ersten Gebrauch angelegt. Ohne RKSV_CARD steckt keine Karte: InitializeCard meldet false, Belege
// werden nicht signiert. Jeder Beleg wird wie in der RKSV signiert: maschinenlesbarer Code
// _R1-AT0_Kasse_Belegnr_Zeit_5 Beträge_Umsatzzähler (AES-256-ICM mit dem AES-Schlüssel der Kasse)_Zertifikat-Seriennr._
// Verkettungswert (SHA-256 der vorigen Signatur, die erste über die Kassen-ID), als JWS (ES256) signiert.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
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
        // Belegarten wie RKSV EKindOfBon
        private static readonly string[] KindsOfReceipt = { "START", "TRAINING", "NUL", "STANDARD", "STORNO" };
        private const int Training = 1, Storno = 4;
        private const string JwsHeader = "eyJhbGciOiJFUzI1NiJ9"; // {"alg":"ES256"}

        private static RksvInfo _info;
        private static string _receiptNumber = string.Empty;
        private static string _machineReadableCode = string.Empty;
        private static string _ocrCode = string.Empty;
        private static string _jws = string.Empty;

        /// <summary>Ist die Kasse (nach der Startprüfung) eingerichtet?</summary>
        public static bool IsSet => _info != null;

        /// <summary>Übernimmt den Stand der Kasse (Belegnummer, Umsatzzähler, AES-Schlüssel); die Kette setzt bei der letzten Signatur der Karte fort.</summary>
        public static void RegularStartupCheck(RksvInfo info)
        {
            _info = info;
            if (string.IsNullOrEmpty(info.LastSignature))
                info.LastSignature = Card.Load()?.LastSignature ?? string.Empty;
        }

        /// <summary>Steckt eine Signaturkarte?</summary>
        public static bool InitializeCard()
        {
            return Card.Load() != null;
        }

        /// <summary>Signiert einen Beleg: Belegart (0 Start .. 4 Storno), Beträge in Cent je Steuersatz (Normal, Ermäßigt-1, Ermäßigt-2, Null, Besonders).</summary>
        public static bool CreateReceiptSignature(int kindOfReceipt, long[] amounts)
        {
            var card = Card.Load();
            if (card == null || _info == null)
                return false;

            var receiptNumber = _info.ReceiptPrefix + (_info.LastReceiptId + 1);
            var turnover = _info.Turnover + (kindOfReceipt == Training ? 0 : amounts.Sum());
            var counter = kindOfReceipt == Training ? Encoding.ASCII.GetBytes("TRA")
                : kindOfReceipt == Storno ? Encoding.ASCII.GetBytes("STO")
                : EncryptTurnover(turnover, _info.AesKey, _info.RegisterName, receiptNumber);
            var chain = Sha256(Encoding.UTF8.GetBytes(string.IsNullOrEmpty(_info.LastSignature) ? _info.RegisterName : _info.LastSignature)).Take(8).ToArray();

            var fields = "_R1-AT0_" + _info.RegisterName + "_" + receiptNumber + "_" + DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss") + "_" +
                         string.Join("_", Enumerable.Range(0, 5).Select(i => Euro(i < amounts.Length ? amounts[i] : 0)));
            var serial = card.Certificate.SerialNumber.ToString();
            var signedData = fields + "_" + Convert.ToBase64String(counter) + "_" + serial + "_" + Convert.ToBase64String(chain);

            var payload = JwsHeader + "." + Base64Url(Encoding.UTF8.GetBytes(signedData));
            var signer = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            signer.Init(true, card.PrivateKey);
            var signatureInput = Encoding.ASCII.GetBytes(payload);
            signer.BlockUpdate(signatureInput, 0, signatureInput.Length);
            var signature = signer.GenerateSignature();

            _receiptNumber = receiptNumber;
            _jws = payload + "." + Base64Url(signature);
            _machineReadableCode = signedData + "_" + Convert.ToBase64String(signature);
            _ocrCode = fields + "_" + Base32(counter) + "_" + serial + "_" + Base32(chain) + "_" + Base32(signature);
            _info.LastReceiptId++;
            _info.Turnover = turnover;
            _info.LastSignature = _jws;
            card.LastSignature = _jws;
            card.Save();
            return true;
        }

        /// <summary>Der maschinenlesbare Code des letzten Belegs mit Base32 statt Base64 (OCR-Zeile).</summary>
        public static string GetOcrCode() => _ocrCode;

        /// <summary>Der QR-Code des letzten Belegs als Druckerbefehle (ESC/POS GS ( k, Modell 2, Fehlerkorrektur M).</summary>
        public static byte[] GetQrData()
        {
            var data = Encoding.ASCII.GetBytes(_machineReadableCode);
            var store = data.Length + 3;
            return new byte[] { 0x1D, 0x28, 0x6B, 4, 0, 0x31, 0x41, 0x32, 0 }
                .Concat(new byte[] { 0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x43, 4 })
                .Concat(new byte[] { 0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x45, 0x31 })
                .Concat(new byte[] { 0x1D, 0x28, 0x6B, (byte)(store % 256), (byte)(store / 256), 0x31, 0x50, 0x30 }).Concat(data)
                .Concat(new byte[] { 0x1D, 0x28, 0x6B, 3, 0, 0x31, 0x51, 0x30 }).ToArray();
        }

        public static string GetReceiptNumber() => _receiptNumber;

        /// <summary>Die Signatur des letzten Belegs für das Datenerfassungsprotokoll (JWS, kompakt).</summary>
        public static string GetDepLogSignature() => _jws;

        public static string GetKingOfReceiptAsString(int kindOfReceipt) =>
            kindOfReceipt >= 0 && kindOfReceipt < KindsOfReceipt.Length ? KindsOfReceipt[kindOfReceipt] : kindOfReceipt.ToString();

        public static long GetTurnover() => _info?.Turnover ?? 0;

        /// <summary>Der maschinenlesbare Code des letzten Belegs (Inhalt des QR-Codes), mit Signatur.</summary>
        public static string GetMachineReadableCode() => _machineReadableCode;

        public static string GetLastSignature() => _info?.LastSignature ?? string.Empty;

        /// <summary>Ersteinrichtung der Kasse auf der Karte: neue Kette, Zähler bei null. Ohne Karte bleibt die Kasse inaktiv.</summary>
        public static RksvInfo FirstrunSetup(string registerId, string aesKey, string aesChecksum, string pin, string receiptPrefix)
        {
            var info = new RksvInfo
            {
                RegisterName = registerId,
                AesKey = aesKey,
                AesChecksum = aesChecksum,
                Pin = pin,
                ReceiptPrefix = receiptPrefix,
                IsActive = false
            };
            var card = Card.Load();
            if (card == null)
                return info;

            card.LastSignature = string.Empty;
            card.Save();
            info.IsActive = true;
            info.Certificate = Convert.ToBase64String(card.Certificate.GetEncoded());
            info.CertificateSerialNumber = card.Certificate.SerialNumber.ToString();
            info.CertificatePublicKey = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(card.Certificate.GetPublicKey()).GetEncoded());
            info.Cin = card.Certificate.SerialNumber.ToString(16).ToUpperInvariant();
            info.Uid = string.Empty;
            info.LastSignature = string.Empty;
            _info = info;
            return info;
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

        /// <summary>Umsatzzähler in Cent, 8 Bytes big-endian, AES-256-ICM (CTR), IV = erste 16 Bytes von SHA-256(Kassen-ID + Belegnummer).</summary>
        internal static byte[] EncryptTurnover(long turnover, string aesKey, string registerName, string receiptNumber)
        {
            var value = BitConverter.GetBytes(turnover);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(value);
            var iv = Sha256(Encoding.UTF8.GetBytes(registerName + receiptNumber)).Take(16).ToArray();
            var cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");
            cipher.Init(true, new ParametersWithIV(new KeyParameter(Convert.FromBase64String(aesKey)), iv));
            return cipher.DoFinal(value);
        }

        private static string Euro(long cents) =>
            (cents < 0 ? "-" : "") + Math.Abs(cents / 100) + "," + Math.Abs(cents % 100).ToString("00");

        private static byte[] Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(data);
        }

        private static string Base64Url(byte[] data) => Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>Base32 (RFC 4648) mit Auffüllung.</summary>
        private static string Base32(byte[] data)
        {
            const string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
            var result = new StringBuilder();
            for (var bit = 0; bit < data.Length * 8; bit += 5)
            {
                var index = 0;
                for (var i = 0; i < 5; i++)
                    index = index << 1 | (bit + i < data.Length * 8 ? data[(bit + i) / 8] >> 7 - (bit + i) % 8 & 1 : 0);
                result.Append(alphabet[index]);
            }
            while (result.Length % 8 != 0)
                result.Append('=');
            return result.ToString();
        }

        /// <summary>Die Karte: Schlüssel, Zertifikat und letzte Signatur in der Datei aus RKSV_CARD.</summary>
        private class Card
        {
            private string _path;
            public AsymmetricKeyParameter PrivateKey { get; private set; }
            public X509Certificate Certificate { get; private set; }
            public string LastSignature { get; set; }

            public static Card Load()
            {
                var path = Environment.GetEnvironmentVariable("RKSV_CARD");
                if (string.IsNullOrEmpty(path))
                    return null;
                try
                {
                    if (!File.Exists(path))
                        Create(path).Save();
                    var lines = File.ReadAllLines(path);
                    return new Card
                    {
                        _path = path,
                        PrivateKey = PrivateKeyFactory.CreateKey(Convert.FromBase64String(lines[0])),
                        Certificate = new X509CertificateParser().ReadCertificate(Convert.FromBase64String(lines[1])),
                        LastSignature = lines.Length > 2 ? lines[2] : string.Empty
                    };
                }
                catch (Exception e)
                {
                    Console.WriteLine("RKSV card: " + e.Message);
                    return null;
                }
            }

            private static Card Create(string path)
            {
                var random = new SecureRandom();
                var generator = new ECKeyPairGenerator();
                generator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, random));
                var keys = generator.GenerateKeyPair();
                var certificate = new X509V3CertificateGenerator();
                var name = new X509Name("CN=RKSV Signaturkarte (Software)");
                certificate.SetSerialNumber(new BigInteger(63, random));
                certificate.SetIssuerDN(name);
                certificate.SetSubjectDN(name);
                certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                certificate.SetNotAfter(DateTime.UtcNow.AddYears(5));
                certificate.SetPublicKey(keys.Public);
                return new Card
                {
                    _path = path,
                    PrivateKey = keys.Private,
                    Certificate = certificate.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", keys.Private, random)),
                    LastSignature = string.Empty
                };
            }

            public void Save()
            {
                File.WriteAllLines(_path, new[]
                {
                    Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(PrivateKey).GetEncoded()),
                    Convert.ToBase64String(Certificate.GetEncoded()),
                    LastSignature
                });
            }
        }
    }
}
