using System;
using System.Collections.Generic;
using IxnoNo.Extensions;
using IxnoNo.Utility;
using IxnoNo.Wrappers;
using Xunit;

namespace IxnoNo.Tests
{
    public class ReceiptTests
    {
        [Fact]
        public void EnumerateOrdersStampsTheOrderAndNumbersEveryProductWithItsReceipt()
        {
            var wrapper = new ReceiptWrapper
            {
                Order = new PaidOrders { ReceiptNumber = "4711" },
                OrderProducts = new List<SoldProduct> { new SoldProduct(), new SoldProduct { ReceiptNumber = "1" } }
            };
            var before = DateTime.Now.ToMillisecondEpoch();

            wrapper.EnumerateOrders();

            Assert.InRange(wrapper.Order.Date, before, DateTime.Now.ToMillisecondEpoch());
            Assert.All(wrapper.OrderProducts, p => Assert.Equal("4711", p.ReceiptNumber));
        }

        private static Receipt MakeReceipt(int orderMode)
        {
            var receipt = new Receipt
            {
                OrderMode = orderMode,
                ReceiptItems = new List<SoldProduct>
                {
                    new SoldProduct { Name = "Pizza", Price = 10.7f, Count = 2, Tax = 7f },
                    new SoldProduct { Name = "Zeitung", Price = 2f, Count = 1, Tax = 7f, StaticTax = true },
                }
            };
            receipt.SetBonTaxProductsList(new List<ReceiptTaxProducts>
            {
                new ReceiptTaxProducts { Id = 1, TaxValue = 19f },
                new ReceiptTaxProducts { Id = 2, TaxValue = 7f },
                new ReceiptTaxProducts { Id = 3, TaxValue = 7f },
            });
            return receipt;
        }

        [Fact]
        public void InHouseReceiptBooksProductsWithoutStaticTaxOnTheInHouseRate()
        {
            var receipt = MakeReceipt(1);

            receipt.CalculateReceipt(false, 19f);

            Assert.Equal(2, receipt.TaxProducts.Count);
            Assert.Equal(19f, receipt.ReceiptItems[0].Tax);
            Assert.Equal(21.4f, receipt.TaxProducts[0].TotalBrutto, 3);
            Assert.Equal(21.4f / 119f * 19f, receipt.TaxProducts[0].TotalAbsoluteTax, 3);
            Assert.Equal(2f, receipt.TaxProducts[1].TotalBrutto, 3);
            Assert.Equal(23.4f, receipt.Summ, 3);
            Assert.Equal(3, receipt.ProductCount);
        }

        [Fact]
        public void TakeAwayAndInstantSaleKeepTheProductRate()
        {
            var takeAway = MakeReceipt(Receipt.OrderModeTakeAway);
            takeAway.CalculateReceipt(false, 19f);
            var instant = MakeReceipt(1);
            instant.CalculateReceipt(true, 19f);

            foreach (var receipt in new[] { takeAway, instant })
            {
                Assert.Equal(0f, receipt.TaxProducts[0].TotalBrutto);
                Assert.Equal(23.4f, receipt.TaxProducts[1].TotalBrutto, 3);
                Assert.Equal(23.4f - 23.4f / 107f * 7f, receipt.TaxProducts[1].TotalNetto, 3);
            }
        }

        [Fact]
        public void ALineCountsItsAdditionsAndTheReceiptTakesOffTheCustomersDiscount()
        {
            var receipt = new Receipt
            {
                OrderMode = Receipt.OrderModeTakeAway,
                CustomerDiscount = 10f,
                ReceiptItems = new List<SoldProduct> { new SoldProduct { Name = "Pizza", Price = 8f, AdditionsPrice = 1f, Count = 2, Tax = 7f } }
            };

            receipt.CalculateReceipt(false, 19f);

            Assert.Equal(16.2f, receipt.Summ, 3);
            Assert.Equal(16.2f, receipt.TaxProducts[0].TotalBrutto, 3);
            // the additions go into the price, as the receipt is stored; calculated again, the sum stays
            Assert.Equal(9f, receipt.ReceiptItems[0].Price);
            receipt.CalculateReceipt(false, 19f);
            Assert.Equal(16.2f, receipt.Summ, 3);
        }

        [Fact]
        public void FullPriceOfAnOrderLineCountsAdditionsButNotTheDiscountTakenOffThePrice()
        {
            var item = new CompositeOrderItem
            {
                ProductPrice = 8f, ProductDiscount = 1f, ProductCount = 3,
                ProductAdditionsList = new System.Collections.ObjectModel.ObservableCollection<ProductAddition>
                {
                    new ProductAddition { Price = 0.5f, With = true },
                    new ProductAddition { Price = 0.7f, Without = true },
                }
            };

            Assert.Equal(0.5f, item.ProductAdditionsPrice);
            Assert.Equal(25.5f, item.FullPrice);
        }
    }
}
