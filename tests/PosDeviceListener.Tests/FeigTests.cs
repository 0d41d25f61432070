using Newtonsoft.Json.Linq;
using Xunit;

namespace PosDeviceListener.Tests
{
    /// <summary>
    /// Eingebautes FEIG-Terminal (FeigTerminalResponse): ZVT über TLS gegen den Terminal-Stand-in stubs/ZvtTerminal.
    /// </summary>
    [Collection("listener")]
    public class FeigTests
    {
        [Fact]
        public void FeigEcPayment_AnswersTheApprovedWrapperWithTheReceiptLines()
        {
            using (var terminal = new Terminal())
            {
                var answer = ListenerFixture.PostJson("PrepareFeigEcPayment", terminal.Container(1234));

                Assert.True((bool)answer["Success"]);
                Assert.Equal("", (string)answer["Exception"]);
                var receipt = (string)answer["PrintableBlob"];
                Assert.StartsWith("Kartenzahlung\ngirocard\nTerminal-ID: 52500001\nBeleg-Nr.: 0001", receipt);
                Assert.EndsWith("\nBetrag: EUR 12,34\nZahlung erfolgt\n", receipt);
            }
        }

        [Fact]
        public void FeigEcPayment_AboveTheTerminalLimit_AnswersPaymentFailed_AndTheNextPaymentGoesThrough()
        {
            using (var terminal = new Terminal())
            {
                var refused = ListenerFixture.PostJson("PrepareFeigEcPayment", terminal.Container(5001));

                Assert.False((bool)refused["Success"]);
                Assert.Equal("Payment failed", (string)refused["Exception"]);
                Assert.Equal("", (string)refused["PrintableBlob"]);

                // die Verbindung der abgelehnten Zahlung ist geschlossen: das Terminal nimmt die nächste an
                var next = ListenerFixture.PostJson("PrepareFeigEcPayment", terminal.Container(500));
                Assert.True((bool)next["Success"]);
            }
        }

        [Fact]
        public void FeigDrawerPull_RunsTheEndOfDayOnTheTerminal()
        {
            using (var terminal = new Terminal())
            {
                var answer = ListenerFixture.PostJson("PrepareFeigDrawerPull", terminal.Container(0));

                Assert.True((bool)answer["Success"]);
                Assert.Contains(terminal.Output, line => line.StartsWith("ECR -> PT 06-50"));
            }
        }
    }
}
