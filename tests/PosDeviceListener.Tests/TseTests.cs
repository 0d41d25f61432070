using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PosDeviceListener.Tests
{
    [Collection("listener")]
    public class TseTests : IDisposable
    {
        private readonly ListenerFixture _listener;
        private readonly string _device = Tools.TempDirectory();

        public TseTests(ListenerFixture listener)
        {
            _listener = listener;
        }

        public void Dispose()
        {
            System.IO.Directory.Delete(_device, true);
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private object InitTse(string route = "tseFirstBoot") => new
        {
            AdminPin = Ascii("12345"),
            AdminPuk = Ascii("123456"),
            TimeAdminPin = Ascii("11111"),
            TimeAdminPuk = Ascii("111111"),
            DevicePath = _device,
            ClientId = "REG1",
            Date = Now
        };

        private JObject FirstBoot() => ListenerFixture.PostJson("tseFirstBoot", InitTse());

        private static JObject Transaction(string route, string clientId, string processData, int transactionId = 0) =>
            ListenerFixture.PostJson(route, new { ProcessData = processData, ClientId = clientId, TransactionId = transactionId, TransactionDate = Now });

        [Fact]
        public void FirstBoot_SetsUpAVirginTseOnlyOnce()
        {
            var status = FirstBoot();

            Assert.Equal(JTokenType.Null, status["Exception"].Type);
            Assert.Equal(new[] { "REG1" }, status["ErsMappings"].Select(m => ((string)m).Split(new[] { "_=_" }, StringSplitOptions.None)[1]));
            Assert.Equal("0.4.0.127.0.7.1.1.4.1.3", (string)status["SignatureAlgorithm"]);
            Assert.Equal(130, ((string)status["PublicKey"]).Length);

            var again = FirstBoot();

            Assert.Equal("AlreadyInitialized", (string)again["Exception"]);
            Assert.Equal(64, ((string)again["SerialNumber"]).Length);
        }

        [Fact]
        public void Status_ReportsCountersAndOpenTransactions()
        {
            FirstBoot();
            ListenerFixture.PostJson("tseInit", InitTse());
            var started = Transaction("tseStartTransaction", "REG1", "");

            var status = JObject.Parse(ListenerFixture.Get("tseStatus"));

            Assert.Equal(JTokenType.Null, status["Exception"].Type);
            Assert.Equal((int)started["TransactionId"], (int)status["TransactionCounter"]);
            Assert.Equal((int)started["SignatureCounter"], (int)status["SignatureCounter"]);
            Assert.Equal(new[] { (int)started["TransactionId"] }, status["OpenTransactions"].Select(t => (int)t));
            Assert.True((long)status["AvailableMemory"] < (long)status["TotalMemory"]);
        }

        [Fact]
        public void Transaction_StartFinishAndFullAreSignedWithRisingCounters()
        {
            var serial = FirstBoot()["ErsMappings"][0].ToString().Split('_')[0].TrimStart('#');
            var date = Now;

            var start = Transaction("tseStartTransaction", "REG1", "Beleg^1.00");
            var finish = Transaction("tseFinishTransaction", "REG1", "Beleg^1.00_0.00_0.00_0.00_0.00^1.00:Bar", (int)start["TransactionId"]);
            var full = Transaction("tseExecuteTransaction", "REG1", "Beleg^2.00_0.00_0.00_0.00_0.00^2.00:Bar");

            Assert.Equal(new[] { 0, 0, 0 }, new[] { start, finish, full }.Select(r => (int)r["Result"]));
            Assert.Equal((int)start["SignatureCounter"] + 1, (int)finish["SignatureCounter"]);
            Assert.Equal((int)start["TransactionId"] + 1, (int)full["TransactionId"]);
            Assert.Equal((int)finish["SignatureCounter"] + 2, (int)full["SignatureCounter"]);
            Assert.Equal(serial, (string)full["SerialNumber"]);
            Assert.Equal(32, Convert.FromBase64String((string)full["SignatureValue"]).Length);
            Assert.NotEqual((string)finish["SignatureValue"], (string)full["SignatureValue"]);
            Assert.InRange((long)full["LogTime"], date / 1000 - 5, date / 1000 + 5);
        }

        [Fact]
        public void Export_HoldsTheReceiptDataSignedAtFinishOnly()
        {
            FirstBoot();
            const string receipt = "Beleg^3.50_0.00_0.00_0.00_0.00^3.50:Bar";
            var result = Transaction("tseExecuteTransaction", "REG1", receipt);

            var tar = JArray.Parse(ListenerFixture.Post("tseGetExport", new { ClientId = "REG1" })).Select(b => (byte)b).ToArray();
            var entries = ReadTar(tar);

            var start = entries.Single(e => e.Key.Contains("_Start_"));
            var finish = entries.Single(e => e.Key.Contains("_Finish_"));
            var signature = BitConverter.ToString(Convert.FromBase64String((string)result["SignatureValue"])).Replace("-", "").ToLowerInvariant();
            Assert.Equal("", start.Value.Split('|')[6]);
            Assert.Equal(receipt, Encoding.ASCII.GetString(Hex(finish.Value.Split('|')[6])));
            Assert.Equal(signature, finish.Value.Split('|')[7].Trim());
        }

        [Fact]
        public void UnblockUser_SetsTheNewAdminPinOnlyWithThePuk()
        {
            FirstBoot();

            var wrong = ListenerFixture.Post("tseUnblockUser", new { UserName = "Admin", Puk = Ascii("999999"), NewPin = Ascii("54321"), DevicePath = _device });
            var right = ListenerFixture.Post("tseUnblockUser", new { UserName = "Admin", Puk = Ascii("123456"), NewPin = Ascii("54321"), DevicePath = _device });

            Assert.Equal("1", wrong);
            Assert.Equal("0", right);
            // die Zuordnung meldet sich als Admin mit der neuen PIN an
            Assert.Equal("true", ListenerFixture.Post("tseMapErsToKey", new { RegisterId = "REG9", TimeAdminAuth = "11111" }));
        }

        [Fact]
        public void MapErsToKey_LetsTheNewRegisterSign()
        {
            FirstBoot();
            ListenerFixture.PostJson("tseInit", InitTse());

            Assert.Equal(-1, (int)Transaction("tseExecuteTransaction", "REG2", "Beleg^1.00")["Result"]);

            Assert.Equal("true", ListenerFixture.Post("tseMapErsToKey", new { RegisterId = "REG2", TimeAdminAuth = "11111" }));

            Assert.Equal(0, (int)Transaction("tseExecuteTransaction", "REG2", "Beleg^1.00")["Result"]);
            Assert.Contains(JObject.Parse(ListenerFixture.Get("tseStatus"))["ErsMappings"], m => ((string)m).EndsWith("_=_REG2"));
        }

        [Fact]
        public void BeforeAnyInit_TseAndSwissbitAnswerNotInitialized()
        {
            _listener.Restart();

            Assert.Equal("Not Initialized", (string)JObject.Parse(ListenerFixture.Get("tseStatus"))["Exception"]);
            Assert.Equal(-5, (int)Transaction("swissBitExecuteTransaction", "REG1", "Beleg^1.00")["Result"]);
        }

        [Fact]
        public void Swissbit_SetupInitSignAndResetAdminPin()
        {
            var setup = ListenerFixture.PostJson("swissBitSetup", InitTse());
            Assert.True((bool)setup["IsInitialized"] && (bool)setup["PassedSelfTest"] && !(bool)setup["HasValidTime"]);

            Assert.True((bool)ListenerFixture.PostJson("swissBitInit", InitTse())["HasValidTime"]);

            var first = Transaction("swissBitExecuteTransaction", "REG1", "Beleg^1.00");
            var second = Transaction("swissBitExecuteTransaction", "REG1", "Beleg^2.00");
            Assert.Equal(new[] { 0, 0 }, new[] { (int)first["Result"], (int)second["Result"] });
            Assert.Equal((int)first["TransactionId"] + 1, (int)second["TransactionId"]);
            Assert.Equal((int)first["SignatureCounter"] + 2, (int)second["SignatureCounter"]);
            Assert.Matches("^[0-9A-F]{64}$", (string)second["SignatureValue"]);

            Assert.Equal("\"RESET FAILED\"", ListenerFixture.Post("tseUnblockSwissAdmin", new { UserName = "Admin", Puk = Ascii("999999"), NewPin = Ascii("54321") }));
            Assert.Equal("\"RESET COMPLETE\"", ListenerFixture.Post("tseUnblockSwissAdmin", new { UserName = "Admin", Puk = Ascii("123456"), NewPin = Ascii("54321") }));
            Assert.Equal("\"RESET COMPLETE\"", ListenerFixture.Post("tseUnblockSwissAdminExternal", "77777;123456"));
        }

        private static List<KeyValuePair<string, string>> ReadTar(byte[] tar)
        {
            var entries = new List<KeyValuePair<string, string>>();
            for (var offset = 0; offset + 512 <= tar.Length && tar[offset] != 0;)
            {
                var name = Encoding.ASCII.GetString(tar, offset, 100).TrimEnd('\0');
                var size = Convert.ToInt32(Encoding.ASCII.GetString(tar, offset + 124, 11), 8);
                entries.Add(new KeyValuePair<string, string>(name, Encoding.ASCII.GetString(tar, offset + 512, size)));
                offset += 512 + (size + 511) / 512 * 512;
            }
            return entries;
        }

        private static byte[] Hex(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
    }
}
