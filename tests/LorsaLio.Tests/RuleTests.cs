using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxnoNo;
using LorsaLio.Module;
using LorsaLio.Utility;
using Xunit;

namespace LorsaLio.Tests
{
    /// <summary>The rules the jobs rest on: Z-report sums, reversals, config parsing.</summary>
    [Collection("MariaDB")]
    public class RuleTests
    {
        [Fact]
        public async Task ZReportSumsPerTaxRateAndPaymentMode()
        {
            await ReceiptModule.InsertReceipt(TestData.Order("3001", 10f), new List<SoldProduct>
            {
                TestData.Sold("3001", "Kaffee", 2, 2.5f, 19f), TestData.Sold("3001", "Kuchen", 1, 5f, 7f)
            });
            await ReceiptModule.InsertReceipt(TestData.Order("3002", 11.9f, cash: false), new List<SoldProduct>
            {
                TestData.Sold("3002", "Wein", 1, 11.9f, 19f)
            });

            var pull = (await DrawerPullModule.GetDrawerPull(new Config(), 3001, 3002)).Single();

            var full = pull.Entries.Single(e => e.TaxValue == 19f);
            Assert.Equal(16.9, full.WithTaxSum, 3);
            Assert.Equal(14.20, full.WithoutTax, 2);
            Assert.Equal(2.70, full.TaxTotal, 2);
            var reduced = pull.Entries.Single(e => e.TaxValue == 7f);
            Assert.Equal(5.0, reduced.WithTaxSum, 3);
            Assert.Equal(0.33, reduced.TaxTotal, 2);
            Assert.Equal(21.9, pull.SumTaxed, 3);
            Assert.Equal(10.0, pull.CashSum, 3);
            Assert.Equal(11.9, pull.ElectronicCashSum, 3);
            Assert.Equal(1.9, pull.EcTax, 2);
            Assert.Equal(2, pull.ReceiptsCount);
            Assert.Equal(3001, pull.StartReceiptNumber);
            Assert.Equal(3002, pull.EndReceiptNumber);
        }

        [Fact]
        public async Task AReversalGetsTheNextNumberAndCancelsTheSale()
        {
            await ReceiptModule.InsertReceipt(TestData.Order("4001", 10f), new List<SoldProduct>
            {
                TestData.Sold("4001", "Kaffee", 2, 2.5f, 19f), TestData.Sold("4001", "Kuchen", 1, 5f, 7f)
            });
            var original = await ReceiptModule.GetReceiptFromPaidOrders(await PaymentModule.GetPaidOrdersByBonNumber("4001"));

            var reversal = await ReceiptModule.MakeReversalReceipt(original);
            Assert.Equal("4002", reversal.ReceiptNumber);
            Assert.True(reversal.IsReversal);
            Assert.Equal(-10f, reversal.Summ);
            Assert.All(reversal.ReceiptItems, i => Assert.True(i.Reversal && i.Price < 0 && i.ReceiptNumber == "4002"));
            Assert.True(await ReceiptModule.InsertReceipt(reversal));

            var stored = await PaymentModule.GetPaidOrdersByBonNumber("4002");
            Assert.True(stored.IsReversal);
            var pull = (await DrawerPullModule.GetDrawerPull(new Config(), 4001, 4002)).Single();
            Assert.Equal(0.0, pull.SumTaxed, 3);
            Assert.Equal(-10.0, pull.CanceledSum, 3);
            Assert.All(pull.Entries, e => Assert.Equal(0.0, e.WithTaxSum, 3));
        }

        [Fact]
        public async Task SettingsKeysAreParsedIntoTypedConfigValues()
        {
            var demoStart = DateTime.Now.AddDays(-29);
            foreach (var setting in new Dictionary<string, string>
                     {
                         { "USE_MAGNETIC_KEY", "True" }, { "DISABLE_DRAWER_PULL", "1" }, { "DISABLE_EC_PAYMENT", "nein" },
                         { "KDS_LIMIT", "12" }, { "ZVT_NETWORK_PORT", "abc" }, { "PRODUCT_TAX_DEFAULT_VALUE", "7,5" },
                         { "CUSTOMER_DISPLAY_PREFIX", "27, 64" }, { "DEMO_STAMP", demoStart.ToMillisecondEpoch().ToString() }
                     })
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(setting.Key, setting.Value));

            var config = await ConfigModule.GetConfig();

            Assert.True(config.UseMagneticKey);
            Assert.True(config.DisableDrawerPull);
            Assert.False(config.DisableEcPayment);
            Assert.False(config.DisableUserReport); // no row
            Assert.Equal(12, config.KdsLimit);
            Assert.Equal(0, config.ZvtNetworkPort);
            Assert.Equal(7.5f, config.ProductTaxDefaultValue);
            Assert.Equal(new byte[] { 27, 64 }, config.CustomerDisplayPrefix);
            Assert.Equal("127.0.0.1", config.TseIpAddress); // default of a missing key

            // the demo stamp (ms) is read back as the first start: 30 days of demo, then it ends
            var firstStart = DateUtility.ConvertFromUnixTimestamp(config.DemoStamp);
            Assert.True(firstStart.AddDays(30) > DateTime.Now);
            Assert.False(firstStart.AddDays(30) > DateTime.Now.AddDays(2));
        }
    }
}
