using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using IxnoNo.Wrappers.Export.Datev;
using IxnoNo.Wrappers.Export.DsfinVk;
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;
using Xunit;

namespace IxnoNo.Tests
{
    public class ExportTests
    {
        public ExportTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void DsfinVkRowIsWrittenInPropertyOrderSeparatedBySemicolonsWithoutTrailingSeparator()
        {
            IExportable row = new DataAgency
            {
                ClientId = "K1", CreationDateString = "2024-01-31T23:59:59", DrawerPullNumber = 7, AgencyId = 1,
                AgencyName = "Cafe", AgencyZipCode = "12345", AgencyTown = "Berlin"
            };

            Assert.Equal("K1;2024-01-31T23:59:59;7;1;Cafe;;12345;Berlin;;", row.ToCsv());
        }

        [Fact]
        public void DsfinVkTaxRowOfAReceiptPositionKeepsTheColumnsOfTheSpecification()
        {
            var tax = new ReceiptTax
            {
                ClientId = "K1", CreationDateString = "2024-01-31T23:59:59", DrawerPullNumber = 7, ReceiptId = "12",
                PositionId = "3", TaxId = 1, GrossSum = 11.9f, NettSum = 10f, TaxSum = 1.9f
            };

            Assert.Equal("K1;2024-01-31T23:59:59;7;12;3;1;11.9;10;1.9", tax.ToCsv());
        }

        [Fact]
        public void DatevTotalAmountOfAnInvoiceCarriesTheCurrencyCode()
        {
            var xml = new StringWriter();
            new XmlSerializer(typeof(Export)).Serialize(xml, new Export { Total = new TotalAmount { TotalGross = 11.9f, NetAmount = 10f } });

            Assert.Contains("currency=\"EUR\"", xml.ToString());
        }
    }
}
