using System.Collections.Generic;
using IxnoNo;
using PrisaLor.ApplicationModule.Fiscalisation.Tse;
using PrisaLor.Containers;
using PrisaLor.Utility.Tse;
using Xunit;

namespace PrisaLor.Tests
{
    /// <summary>
    /// The rules the TSE signing rests on: the process data sent to the TSE and the signature (QR) string of a receipt.
    /// </summary>
    public class ReceiptRuleTests
    {
        private static SoldProduct Sold(float tax, int count, float price) => new SoldProduct { Tax = tax, Count = count, Price = price };

        [Fact]
        public void GenerateTransactionData_SumsEachCodedTaxRateInItsSlot_ThenThePaymentType()
        {
            var items = new List<SoldProduct>
            {
                Sold(16f, 2, 1.5f), Sold(16f, 1, 1f), Sold(5f, 1, 4.2f), Sold(10.7f, 3, 1f), Sold(5.5f, 1, 2.25f), Sold(0f, 1, 9f),
                Sold(19f, 1, 100f)
            };

            Assert.Equal("Beleg^4.00_4.20_3.00_2.25_9.00^Cash", TseHelpers.GenerateTransactionData(items, PaidOrders.PaymentModeCasch));
            Assert.Equal("Beleg^0.00_0.00_0.00_0.00_0.00^EC CARD", TseHelpers.GenerateTransactionData(new List<SoldProduct>(), PaidOrders.PaymentModeEcCard));
            Assert.Equal("Beleg^0.00_0.00_0.00_0.00_1500.00^Cash", TseHelpers.GenerateTransactionData(new List<SoldProduct> { Sold(0f, 1, 1500f) }, PaidOrders.PaymentModeCasch));
        }

        [Fact]
        public void GetSignatureString_HasTheFullAndReducedRatesTheTseDataAndThePaymentKind()
        {
            var receipt = new Receipt
            {
                PaymentMode = PaidOrders.PaymentModeEcCard, SecureElementClient = "REG1", SecureElementSequence = 17, SecureElementCounter = 42,
                SecureElementStartTime = 1765400000000, SecureElementEndTime = 1765400002000, SecureElementAlgorithm = "ecdsa-plain-SHA384",
                SecureElementPublicKey = "BPUB",
                TaxProducts = new List<ReceiptTaxProducts>
                {
                    new ReceiptTaxProducts { TaxValue = 19f, TotalBrutto = 7f }, new ReceiptTaxProducts { TaxValue = 7f, TotalBrutto = 5.2f },
                    new ReceiptTaxProducts { TaxValue = 0f, TotalBrutto = 3f }
                }
            };
            var result = new TransactionResult { SignatureValue = "SIG==" };

            var start = IxnoNo.Utility.DateUtility.FromMillisecondEpoch(default, 1765400000000).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            var end = IxnoNo.Utility.DateUtility.FromMillisecondEpoch(default, 1765400002000).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            Assert.Equal("V0;REG1;Kassenbeleg-V1;Beleg^7.00_5.20_0.00_0.00_0.00^12.20:Unbar;17;42;" + start + ";" + end
                         + ";ecdsa-plain-SHA384;unixTime;SIG==;BPUB", result.GetSignatureString(receipt));

            receipt.PaymentMode = PaidOrders.PaymentModeCasch;
            Assert.Contains("^12.20:Bar;", result.GetSignatureString(receipt));

            receipt.TaxProducts = new List<ReceiptTaxProducts> { new ReceiptTaxProducts { TaxValue = 19f, TotalBrutto = 1234.5f } };
            Assert.Contains(";Kassenbeleg-V1;Beleg^1234.50_0.00_0.00_0.00_0.00^1234.50:Bar;", result.GetSignatureString(receipt));
        }
    }
}
