using System.Collections.Generic;
using System.Linq;
using IxnoNo;
using Xunit;

namespace ExpressKasseHandelNet.Tests
{
    /// <summary>
    /// The rules under the payment: how the cart's lines become the receipt's sold products.
    /// </summary>
    [Collection("Till")]
    public class PaymentRuleTests
    {
        private readonly Till _till;

        public PaymentRuleTests(Till till)
        {
            _till = till;
        }

        [Fact]
        public void PreparePayment_OneSoldProductPerLine_WithCategoryNameOrDiverse_AndTheCashier()
        {
            var lines = new List<CompositeOrderItem>
            {
                new CompositeOrderItem { ProductName = "Cola", ProductId = 1, CategoryId = 1, ProductCount = 2, ProductPrice = 2.5f, ProductTax = 19, Plu = "100" },
                new CompositeOrderItem { ProductName = "Waage", CategoryId = -97, ProductCount = 1, ProductPrice = 3.49f, ProductTax = 19, StaticTax = true }
            };

            var sold = _till.On(() => Payment.PreparePayment(lines));

            Assert.Equal(new[] { "Getränke", "Diverse" }, sold.Select(x => x.CategoryName));
            Assert.Equal(new[] { 2, 1 }, sold.Select(x => x.Count));
            Assert.Equal(new[] { 2.5f, 3.49f }, sold.Select(x => x.Price));
            Assert.Equal(new[] { false, true }, sold.Select(x => x.StaticTax));
            Assert.All(sold, x => Assert.Equal("Anna", x.UserName));
        }
    }
}
