// Beispiel für DalraFen: TIM verbinden, initialisieren, zwei Transaktionen signieren, Tagesabschluss, XML-Export.
// Aufruf: DalraFen.Example.exe [xml-Datei] [Aktivierungscode]; der Leser kommt aus PCSC_READERS (siehe README).
using System;

namespace DalraFen.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string xmlFile = args.Length > 0 ? args[0] : "insika.xml";
            var kasse = new InsikaKasse();

            if (!kasse.SCardConnect() || !kasse.SmartCardInitialization())
            {
                Console.WriteLine("Fehler: " + kasse.ExceptionMessage);
                return 1;
            }
            bool active = kasse.LibActive(args.Length > 1 ? args[1] : "");
            Console.WriteLine("TIM {0}, Steuernummer {1}, aktiv: {2}, Algorithmen: {3}", kasse.TimVersion, kasse.TaxPayerId,
                kasse.IsTIMActivated(), string.Join(" / ", kasse.CryptographicAlgorythm));
            Console.WriteLine(active ? "Bibliothek aktiviert" : "Bibliothek nicht aktiviert: Demo-Modus");

            kasse.XmlFileName = xmlFile;
            kasse.XmlFileName64 = System.IO.Path.ChangeExtension(xmlFile, ".64.xml");
            kasse.InsikaOperator = "Kassierer1";

            InsikaHashItem[][] receipts =
            {
                new[]
                {
                    new InsikaHashItem { CommercialDesignation = "Brot", Prices = new long[] { 0, 249, 0, 0, 0, 0 } },
                    new InsikaHashItem { CommercialDesignation = "Wein", QuantityOrNumber = 2, Prices = new long[] { 1190, 0, 0, 0, 0, 0 } },
                },
                new[]
                {
                    new InsikaHashItem { CommercialDesignation = "Kaese", QuantityOrNumber = 0.25f, QuantityUnit = "kg", Prices = new long[] { 0, 499, 0, 0, 0, 0 } },
                    new InsikaHashItem { CommercialDesignation = "Rabatt", DiscountOrSurcharge = true, Prices = new long[] { 0, -50, 0, 0, 0, 0 } },
                },
            };
            foreach (InsikaHashItem[] items in receipts)
            {
                kasse.HashItems = items;
                if (!kasse.Transaction())
                {
                    Console.WriteLine("Fehler: " + kasse.ExceptionMessage);
                    return 1;
                }
                Console.WriteLine("Beleg {0}: Signatur {1}", kasse.BookingSeqenceNumber, kasse.Signature32Part5.Replace(Environment.NewLine, " "));
                Console.WriteLine("  QR: " + kasse.QrBase64String);
                for (int i = 0; i < kasse.ReceiptContainers.Length; i++)
                    if (kasse.ReceiptContainers[i].Gross != 0)
                        Console.WriteLine("  MwSt {0} %: brutto {1:0.00}, netto {2:0.00}, MwSt {3:0.00}", kasse.ReceiptContainers[i].TaxPercentage,
                            kasse.ReceiptContainers[i].Gross, kasse.ReceiptContainers[i].Net, kasse.ReceiptContainers[i].TaxValue);
                kasse.ExportXmlTransaction();
            }

            if (!kasse.Report(true))
            {
                Console.WriteLine("Fehler: " + kasse.ExceptionMessage);
                return 1;
            }
            Console.WriteLine("Tagesabschluss {0}: Belege {1}..{2}", kasse.EndOfDaySeqeneceNumber,
                kasse.GetFirstBookingSequenceNummer(), kasse.GetLastBookingSequenceNummer());
            for (int i = 0; i < 6; i++)
                if (kasse.GetReportContainer(i).BookingsCounter != 0)
                    Console.WriteLine("  Container {0}: Umsatz {1}, negativ {2}, Satz {3}", i + 1, kasse.GetReportContainer(i).Turnover,
                        kasse.GetReportContainer(i).NegativeTurnover, kasse.GetReportContainer(i).ValueAddedTaxRate);
            kasse.ExportXmlReport();
            kasse.CloseXmlFiles();
            kasse.SmartCardDisonnect();
            Console.WriteLine("XML: {0}, {1}", kasse.XmlFileName, kasse.XmlFileName64);
            return 0;
        }
    }
}
