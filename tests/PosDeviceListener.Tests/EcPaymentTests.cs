using System.Linq;
using Cynox.ZvtEcrInterface;
using PosDeviceListener.TcpServices.TcpCommunication;
using Wiffzack.Devices.CardTerminals.Commands;
using Xunit;

namespace PosDeviceListener.Tests
{
    /// <summary>
    /// Kartenzahlung über den ZVT-Client (EcPaymentResponse): Zahlung über das Netz, Gutschrift und Kassenschnitt über
    /// die serielle Leitung, gegen den Terminal-Stand-in stubs/ZvtTerminal.
    /// </summary>
    [Collection("listener")]
    public class EcPaymentTests
    {
        [Fact]
        public void EcPayment_AnswersTheApprovedWrapperWithTheTerminalDataAndReceiptLines()
        {
            using (var terminal = new Terminal(""))
            {
                var answer = ListenerFixture.PostJson("PrepareEcPayment", terminal.Container(1234));

                Assert.True((bool)answer["Success"]);
                Assert.Equal(52500001, (long)answer["TerminalId"]);
                Assert.Equal(1, (long)answer["TraceNumber"]);
                Assert.Equal(1, (long)answer["TerminalReceiptId"]);
                Assert.Equal("girocard", (string)answer["CardTypeName"]);
                Assert.Equal(1, (int)answer["EcrType"]);
                var receipt = (string)answer["PrintableBlob"];
                Assert.StartsWith("Kartenzahlung\ngirocard\nTerminal-ID: 52500001\n", receipt);
                Assert.EndsWith("\nBetrag: EUR 12,34\nZahlung erfolgt\n", receipt);
                // die Cent gehen als BCD-Betrag (BMP 04) an das Terminal, nach der Registrierung
                var commands = terminal.Output.Where(l => l.StartsWith("ECR -> PT 06-")).ToList();
                Assert.StartsWith("ECR -> PT 06-00", commands[0]);
                Assert.Contains("-04-00-00-00-00-12-34-", commands[1]);
            }
        }

        [Fact]
        public void EcPayment_AboveTheTerminalLimit_AnswersTheTerminalsRefusal()
        {
            using (var terminal = new Terminal(""))
            {
                var answer = ListenerFixture.PostJson("PrepareEcPayment", terminal.Container(6000));

                Assert.False((bool)answer["Success"]);
                Assert.Contains("maximum amount exceeded", (string)answer["Exception"]);
                Assert.Equal("", (string)answer["PrintableBlob"]);
            }
        }

        [Fact]
        public void EcPayment_WithoutTerminal_AnswersConnectionFailed()
        {
            var answer = ListenerFixture.PostJson("PrepareEcPayment",
                new { PaymentSum = 100, NetworkZvt = true, ZvtIpAddress = "127.0.0.1", ZvtNetworkPort = Tools.FreePort() });

            Assert.False((bool)answer["Success"]);
            Assert.Equal("ConnectionFailed", (string)answer["Exception"]);
        }

        [Fact]
        public void EcRefund_OverTheSerialLine_IsBookedByTheTerminal()
        {
            using (var terminal = new Terminal("--serial"))
            {
                Assert.Equal("true", ListenerFixture.Post("PrepareEcRefund", terminal.Container(250)));
                Assert.Contains(terminal.Output, l => l.StartsWith("ECR -> PT 06-31") && l.Contains("-04-00-00-00-00-02-50-"));
            }
        }

        [Fact]
        public void EcEndOfDay_OverTheSerialLine_RunsTheTerminalsEndOfDay()
        {
            using (var terminal = new Terminal("--serial"))
            {
                Assert.Equal("true", ListenerFixture.Post("PrepareEcEndOfDay", terminal.Container(0)));
                Assert.Contains(terminal.Output, l => l.StartsWith("ECR -> PT 06-50"));
            }
        }

        [Fact]
        public void WrapResult_CarriesTheStatusInformationOfTheTerminal()
        {
            var approved = new ZvtPaymentResult(new PaymentResult
            {
                Success = true,
                PrintDocument = "Beleg\n",
                StatusInformation = new StatusInformation
                {
                    ReceiptNumber = 17, TerminalId = 29001234, TraceNumber = 42, CardType = 6, CardName = "Mastercard",
                    PaymentType = 0x40, ContractNumber = "455600000012345", AdditionalText = "AID A0000000041010"
                }
            }).WrapResult();

            Assert.True(approved.Success);
            Assert.Equal("", approved.Exception);
            Assert.Equal(17, approved.TerminalReceiptId);
            Assert.Equal(29001234, approved.TerminalId);
            Assert.Equal(42, approved.TraceNumber);
            Assert.Equal(6, approved.CardTypeId);
            Assert.Equal("Mastercard", approved.CardTypeName);
            Assert.Equal(0x40, approved.PaymentType);
            Assert.Equal("455600000012345", approved.CreditCardContractNumber);
            Assert.Equal("AID A0000000041010", approved.CreditCardAdditional);
            Assert.Equal("Beleg\n", approved.PrintableBlob);
            Assert.Equal(1, approved.EcrType);

        }
    }
}
