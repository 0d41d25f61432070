// Ein Test je Aufgabe der Insika-Bibliothek, gegen die TIM-Attrappe (stubs/InsikaTim) über stubs/PCSC.
using System;
using System.IO;
using System.Threading;
using System.Xml;
using DalraFen;
using InsikaTim;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalraFen.Tests
{
    public sealed class Tim : IDisposable
    {
        public TimCard Card { get; } = new TimCard();
        public TimServer Server { get; }

        public Tim(Action<TimCard> setup = null)
        {
            setup?.Invoke(Card);
            Server = new TimServer(Card, 0);
            Server.Start();
            Environment.SetEnvironmentVariable("PCSC_READERS", "TIM=127.0.0.1:" + Server.Port);
        }

        public InsikaKasse Connect()
        {
            var kasse = new InsikaKasse();
            Assert.True(kasse.SCardConnect(), kasse.ExceptionMessage);
            Assert.True(kasse.SmartCardInitialization(), kasse.ExceptionMessage);
            return kasse;
        }

        public void Dispose()
        {
            Server.Stop();
            Environment.SetEnvironmentVariable("PCSC_READERS", null);
        }
    }

    public class InsikaJobTests
    {
        private static InsikaHashItem Item(string name, int vatSlot, long cents) =>
            new InsikaHashItem { CommercialDesignation = name, Prices = Slot(vatSlot, cents) };

        private static long[] Slot(int vatSlot, long cents)
        {
            var prices = new long[6];
            prices[vatSlot] = cents;
            return prices;
        }

        [Fact]
        public void Initialise_ReadsStatusAlgorithmsAndCertificate()
        {
            using (var tim = new Tim())
            {
                InsikaKasse kasse = tim.Connect();
                Assert.True(kasse.CheckTaxIdModuleValidity());
                Assert.True(kasse.IsTIMActivated());
                Assert.Equal("T.1.2.0", kasse.TimVersion);
                Assert.Equal(new[] { "ECDSA mit SHA-1", "192bit", "SHA-1" }, kasse.CryptographicAlgorythm);
                Assert.Equal(20u, kasse.HashLength);
                Assert.Equal(978u, kasse.CurrencyCode);
                Assert.Equal(Convert.ToBase64String(tim.Card.Certificate), kasse.CertificateBase64String);
            }
        }

        [Fact]
        public void Transaction_InDemoMode_IsSignedButQrCodeIsDemo()
        {
            using (var tim = new Tim())
            {
                InsikaKasse kasse = tim.Connect();
                Assert.False(kasse.LibActive("0000-1111-2222"));
                kasse.InsikaOperator = "kasse1";
                kasse.HashItems = new[] { Item("wein", 0, 1190) };

                Assert.True(kasse.Transaction(), kasse.ExceptionMessage);

                Assert.Equal(1u, kasse.BookingSeqenceNumber);
                Assert.Equal(96, kasse.SignatureString.Length); // r||s je 24 Byte
                Assert.Equal("http://insika.de/verify.php?t1=DEMO DEMO", kasse.QrBase64String);
                Assert.Equal(11.90, kasse.ReceiptContainers[0].Gross, 2);
                Assert.Equal(1.90, kasse.ReceiptContainers[0].TaxValue, 2);
            }
        }

        [Fact]
        public void Report_SumsTheDaysTransactions()
        {
            using (var tim = new Tim())
            {
                InsikaKasse kasse = tim.Connect();
                kasse.InsikaOperator = "kasse1";
                kasse.HashItems = new[] { Item("brot", 1, 249) };
                Assert.True(kasse.Transaction(), kasse.ExceptionMessage);
                kasse.HashItems = new[] { Item("kaese", 1, 499), Item("rabatt", 1, -50) };
                Assert.True(kasse.Transaction(), kasse.ExceptionMessage);

                Assert.True(kasse.Report(true), kasse.ExceptionMessage);

                Assert.Equal(1u, kasse.EndOfDaySeqeneceNumber);
                Assert.Equal(1u, kasse.GetFirstBookingSequenceNummer());
                Assert.Equal(2u, kasse.GetLastBookingSequenceNummer());
                ReportContainer seven = kasse.GetReportContainer(1);
                Assert.Equal(698, seven.Turnover);
                Assert.Equal(50, seven.NegativeTurnover);
                Assert.Equal(700u, seven.ValueAddedTaxRate);
                Assert.Equal(2u, seven.BookingsCounter);
            }
        }

        [Fact]
        public void XmlExport_WritesClosedDocumentsWithTransactionAndReport()
        {
            string file = Path.Combine(Path.GetTempPath(), "insika-" + Guid.NewGuid().ToString("N") + ".xml");
            using (var tim = new Tim())
            {
                InsikaKasse kasse = tim.Connect();
                kasse.XmlFileName = file;
                kasse.XmlFileName64 = file + "64";
                kasse.InsikaOperator = "kasse1";
                kasse.HashItems = new[] { Item("wein", 0, 1190) };
                Assert.True(kasse.Transaction(), kasse.ExceptionMessage);
                kasse.ExportXmlTransaction();
                Assert.True(kasse.Report(true), kasse.ExceptionMessage);
                kasse.ExportXmlReport();
                kasse.CloseXmlFiles();

                var clear = new XmlDocument();
                clear.Load(file);
                var encoded = new XmlDocument();
                encoded.Load(file + "64");
                Assert.Equal("TIM-STANDIN-0001", clear.SelectSingleNode("/insika/timParams/tpId").InnerText);
                Assert.Equal("190", clear.SelectSingleNode("/insika/transaction/containerVat1/vat").InnerText);
                Assert.Equal(96, clear.SelectSingleNode("/insika/transaction/sig").InnerText.Length);
                Assert.Equal("1", clear.SelectSingleNode("/insika/report/seqNoReport").InnerText);
                Assert.NotEmpty(encoded.SelectSingleNode("/insika/transactionEncoded/transactionRequest").InnerText);
                Assert.NotEmpty(encoded.SelectSingleNode("/insika/reportEncoded/reportResponse").InnerText);
                File.Delete(file);
                File.Delete(file + "64");
            }
        }

        [Fact]
        public void TimActivate_NeedsTheTransportPin()
        {
            using (var tim = new Tim(card => card.LifeCycle = 2))
            {
                InsikaKasse kasse = tim.Connect();
                Assert.False(kasse.IsTIMActivated());
                Assert.False(kasse.ReportTIMActivate("000000"));
                Assert.True(kasse.ReportTIMActivate("123456"), kasse.ExceptionMessage);
                Assert.True(kasse.IsTIMActivated());
            }
        }

        [Fact]
        public void CardMonitor_ReportsRemovedCard()
        {
            using (var tim = new Tim())
            {
                InsikaKasse kasse = tim.Connect();
                var removed = new ManualResetEventSlim();
                string reader = null;
                kasse.CardRemoved += (sender, e) => { reader = ((CustomCardMonitorEventArgs)e).ReaderName; removed.Set(); };

                tim.Server.Stop();

                Assert.True(removed.Wait(5000));
                Assert.Equal("TIM", reader);
            }
        }
    }
}
