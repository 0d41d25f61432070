using System.Collections.Generic;
using Xunit;

namespace IxnoNo.Tests
{
    public class DrawerPullTests
    {
        [Fact]
        public void CalculateSumsPerTaxRateAndPaymentModeAndKeepsCashMovementsApart()
        {
            var pull = new DrawerPull
            {
                StartCashInCashBox = 100f,
                BonTaxProductsList = new List<ReceiptTaxProducts>
                {
                    new ReceiptTaxProducts { TaxValue = 19f },
                    new ReceiptTaxProducts { TaxValue = 7f },
                },
                Receipts = new List<PaidOrders>
                {
                    new PaidOrders { ReceiptNumber = "1", PaymentMode = PaidOrders.PaymentModeCasch },
                    new PaidOrders { ReceiptNumber = "2", PaymentMode = PaidOrders.PaymentModeEcCard },
                    new PaidOrders { ReceiptNumber = "3", PaymentMode = PaidOrders.PaymentModeCasch, InputMoney = 50f },
                    new PaidOrders { ReceiptNumber = "4", PaymentMode = PaidOrders.PaymentModeCasch, Summ = -11.9f },
                },
                SoldProducts = new List<SoldProduct>
                {
                    new SoldProduct { ReceiptNumber = "1", Price = 11.9f, Count = 2, Tax = 19f },
                    new SoldProduct { ReceiptNumber = "2", Price = 10.7f, Count = 1, Tax = 7f },
                    new SoldProduct { ReceiptNumber = "3", Price = 50f, Count = 1, Tax = 19f },
                    new SoldProduct { ReceiptNumber = "4", Price = -11.9f, Count = 1, Tax = 19f, Reversal = true },
                }
            };

            pull.Calculate();

            Assert.Equal(11.9f + 10.7f, pull.TotalPrice, 2);
            Assert.Equal(11.9f, pull.BonTaxProductsList[0].TotalBrutto, 2);
            Assert.Equal(1.9f, pull.BonTaxProductsList[0].TotalAbsoluteTax, 2);
            Assert.Equal(10.7f, pull.BonTaxProductsList[1].TotalBrutto, 2);
            Assert.Equal(10f, pull.BonTaxProductsList[1].TotalNetto, 2);
            Assert.Equal(11.9f, pull.TotalPriceCashPayment, 2);
            Assert.Equal(10.7f, pull.TotalPriceEcPayment, 2);
            Assert.Equal(-11.9f, pull.TotalPriceStorno, 2);
            Assert.Equal(1, pull.TotalStornoProductsCount);
            Assert.Equal(50f, pull.TotalInputMoney);
            Assert.Equal(1, pull.TotalInputMoneyCount);
            Assert.Equal(100f + 11.9f + 50f, pull.CashInCashBox, 2);
        }
    }
}
