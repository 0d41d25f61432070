using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Xunit;

namespace PosDeviceListener.Tests
{
    /// <summary>
    /// RKSV (GetRksvSignature) mit der Software-Signaturkarte aus stubs/WindowsNative: Ersteinrichtung, signierte und
    /// verkettete Belege, Umsatzzähler verschlüsselt mit dem AES-Schlüssel der Kasse.
    /// </summary>
    [Collection("listener")]
    public class RksvTests
    {
        private const string Register = "KASSE-1";
        private readonly ListenerFixture _listener;

        public RksvTests(ListenerFixture listener)
        {
            _listener = listener;
        }

        [Fact]
        public void Rksv_SignsEachReceipt_ChainsItToTheOneBefore_AndCountsTheTurnover()
        {
            Assert.Equal("true", ListenerFixture.Get("InitializeRksv"));
            var setup = Activate(out var aesKey);
            Assert.True((bool)setup["IsActive"]);

            var first = Sign(3, 1000, 500, 0, 0, 0);
            var second = Sign(3, 234, 0, 0, 0, 0);

            var firstCode = Code(first);
            Assert.Equal(new[] { "", "R1-AT0", Register, "B1" }, firstCode.Take(4));
            Assert.Equal(new[] { "10,00", "5,00", "0,00", "0,00", "0,00" }, firstCode.Skip(5).Take(5));
            Assert.Equal((string)setup["CertificateSerialNumber"], firstCode[11]);
            Assert.Equal(1500, Turnover(firstCode, aesKey));
            Assert.Equal(Chain(Register), firstCode[12]);
            Assert.StartsWith("#B1;STANDARD;1500;_R1-AT0_", (string)first["SignLogEntry"]);
            Verify(first, (string)setup["CertificatePublicKey"]);

            var secondCode = Code(second);
            Assert.Equal("B2", secondCode[3]);
            Assert.Equal(1734, Turnover(secondCode, aesKey));
            Assert.Equal(Chain((string)first["ReceiptSignature"]), secondCode[12]);
            Verify(second, (string)setup["CertificatePublicKey"]);

            // QR-Code als Druckerbefehl mit dem maschinenlesbaren Code; OCR-Zeile mit Base32
            var qr = Encoding.ASCII.GetString(Convert.FromBase64String((string)second["FiscalQr"]));
            Assert.Contains(string.Join("_", secondCode), qr);
            Assert.StartsWith(string.Join("_", secondCode.Take(10)) + "_", (string)second["OcrCode"]);
        }

        [Fact]
        public void Rksv_TrainingReceipt_ShowsTraInsteadOfTheCounter_AndLeavesTheTurnover()
        {
            Activate(out var aesKey);
            Sign(3, 700, 0, 0, 0, 0);

            var training = Code(Sign(1, 300, 0, 0, 0, 0));
            var next = Code(Sign(3, 100, 0, 0, 0, 0));

            Assert.Equal("VFJB", training[10]);
            Assert.Equal(800, Turnover(next, aesKey));
        }

        [Fact]
        public void Rksv_AfterARestart_TakesTheServersCounters_AndContinuesTheChainOfTheCard()
        {
            Activate(out var aesKey);
            var first = Sign(3, 500, 0, 0, 0, 0);

            _listener.Restart();
            var aes = Convert.ToBase64String(aesKey);
            var next = Code(ListenerFixture.PostJson("rksv", new
            {
                ServerConfig = new { RegisterName = Register, AesKey = aes, ReceiptPrefix = "B", Turnover = 500, LastReceiptId = 1 },
                SignatureCreationData = new { Key = 3, Value = new long[] { 100, 0, 0, 0, 0 } }
            }));

            Assert.Equal("B2", next[3]);
            Assert.Equal(600, Turnover(next, aesKey));
            Assert.Equal(Chain((string)first["ReceiptSignature"]), next[12]);
        }

        private static JObject Activate(out byte[] aesKey)
        {
            var aes = JObject.Parse(ListenerFixture.Get("GetAesRksv"));
            aesKey = Convert.FromBase64String((string)aes["Key"]);
            return ListenerFixture.PostJson("ActivateRksv", new
            {
                RegisterId = Register, AesKey = (string)aes["Key"], AesChecksum = (string)aes["Value"], Pin = "123456", ReceiptId = "B"
            });
        }

        private static JObject Sign(int kind, params long[] amounts)
        {
            return ListenerFixture.PostJson("rksv", new
            {
                ServerConfig = new { RegisterName = Register, ReceiptPrefix = "B", Turnover = 0, LastReceiptId = 0 },
                SignatureCreationData = new { Key = kind, Value = amounts }
            });
        }

        // _R1-AT0_Kasse_Beleg_Zeit_5 Beträge_Zähler_Seriennummer_Verkettung_Signatur
        private static string[] Code(JObject response)
        {
            var code = ((string)response["SignLogEntry"]).Split(';')[3].Split('_');
            Assert.Equal(14, code.Length);
            return code;
        }

        private static long Turnover(string[] code, byte[] aesKey)
        {
            var iv = Sha256(Register + code[3]).Take(16).ToArray();
            var cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");
            cipher.Init(false, new ParametersWithIV(new KeyParameter(aesKey), iv));
            var value = cipher.DoFinal(Convert.FromBase64String(code[10]));
            return value.Aggregate(0L, (sum, b) => sum << 8 | b);
        }

        private static string Chain(string previous) => Convert.ToBase64String(Sha256(previous).Take(8).ToArray());

        private static byte[] Sha256(string text)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        // die DEP-Zeile trägt den JWS; er ist mit dem Kartenschlüssel über den maschinenlesbaren Code signiert
        private static void Verify(JObject response, string publicKey)
        {
            var jws = ((string)response["DepLogEntry"]).Split(';')[1];
            Assert.Equal((string)response["ReceiptSignature"], jws);
            var parts = jws.Split('.');
            var signedCode = Encoding.UTF8.GetString(FromBase64Url(parts[1]));
            Assert.Equal(((string)response["SignLogEntry"]).Split(';')[3], signedCode + "_" + Convert.ToBase64String(FromBase64Url(parts[2])));

            var verifier = SignerUtilities.GetSigner("SHA-256withPLAIN-ECDSA");
            verifier.Init(false, PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey)));
            var data = Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]);
            verifier.BlockUpdate(data, 0, data.Length);
            Assert.True(verifier.VerifySignature(FromBase64Url(parts[2])));
        }

        private static byte[] FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
        }
    }
}
