using System.Collections.Generic;
using System.Threading.Tasks;
using CyriLix.HttpUtilities;
using CyriLix.Interfaces;
using CyriLix.Services;
using CyriLix.ViewModel;
using GalaSoft.MvvmLight.Ioc;
using IxnoNo;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace CyriLix.Tests
{
    public class BillingTests
    {
        /// <summary>Der REST-Client der Kasse, dem nur die offenen Positionen des Servers fehlen (es läuft kein Server).</summary>
        private class NoServerOrders : HttpDataService, IHttpDataService
        {
            Task<List<CompositeOrderItem>> IHttpDataService.GetCompositeOrderItems() => Task.FromResult(new List<CompositeOrderItem>());
        }

        private static BillingViewModel Billing(HttpDataService dataService)
        {
            // das Hauptfenster-View-Model braucht WPF; die Abrechnung holt es nur ab
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>(() => null);
            var billing = new BillingViewModel(new FrameNavigationService(), dataService, null);
            billing.SetSoldProducts(new List<SoldProduct>
            {
                new SoldProduct { Name = "Bier", Price = 4, AdditionsPrice = 1, Count = 2 },
                new SoldProduct { Name = "Suppe", Price = 10, Count = 1 }
            }, null);
            return billing;
        }

        [Fact]
        public void TheTotalLessTheCustomerDiscountIsDueAndOnlyMoneyAboveItIsChange()
        {
            var dataService = new HttpDataService { CurrentConfig = new Config(), ActiveCustomer = new Customer { CustomerDiscount = 10 } };
            try
            {
                var billing = Billing(dataService);
                Assert.Equal(18f, billing.Total);

                billing.MoneyGiven = "20";
                Assert.Equal(2f, billing.Change);
                billing.MoneyGiven = "10";
                Assert.Equal(0f, billing.Change);
            }
            finally
            {
                dataService.ActiveCustomer = null;
                dataService.CurrentConfig = null;
            }
        }

        [Fact]
        public async Task APercentualDiscountWithinTheUsersLimitLowersThePricesButNotTheAdditions()
        {
            var dataService = new HttpDataService { CurrentConfig = new Config(), ActiveUser = new User { Discount = 10 }, Discounts = new System.Collections.ObjectModel.ObservableCollection<Discount>() };
            var billing = Billing(dataService);
            var discount = new DiscountViewModel(billing, new FrameNavigationService(), dataService);

            await discount.ExecuteChosenDiscount(new Discount { IsPercentualDiscount = true, DiscountValue = 20, OverrideMinimalPrice = true });
            Assert.Equal(20f, billing.Total);

            await discount.ExecuteChosenDiscount(new Discount { IsPercentualDiscount = true, DiscountValue = 10, OverrideMinimalPrice = true });
            Assert.Equal(18.2f, billing.Total, 3);
            Assert.Equal("Suppe -10% rabatt", billing.BillingItems[1].Name);
        }

        private class MinimalPrice : HttpDataService, IHttpDataService
        {
            Task<Product> IHttpDataService.GetProductById(int id) => Task.FromResult(new Product { Id = id, HappyHourPrice = 3.5f });
        }

        [Fact]
        public async Task APercentualDiscountLowersNoPriceBelowTheMinimalPrice()
        {
            var dataService = new MinimalPrice { CurrentConfig = new Config(), ActiveUser = new User { Discount = 20 }, Discounts = new System.Collections.ObjectModel.ObservableCollection<Discount>() };
            var billing = Billing(dataService);
            var discount = new DiscountViewModel(billing, new FrameNavigationService(), dataService);

            await discount.ExecuteChosenDiscount(new Discount { IsPercentualDiscount = true, DiscountValue = 20 });
            Assert.Equal(3.5f, billing.BillingItems[0].Price);
            Assert.Equal(8f, billing.BillingItems[1].Price, 3);
            Assert.Equal(17f, billing.Total, 3);
        }

        [Fact]
        public async Task AFlatDiscountLowersTheBillByItsValue()
        {
            var dataService = new HttpDataService { CurrentConfig = new Config(), ActiveUser = new User { Discount = 50 }, Discounts = new System.Collections.ObjectModel.ObservableCollection<Discount>() };
            var billing = Billing(dataService);
            var discount = new DiscountViewModel(billing, new FrameNavigationService(), dataService);

            await discount.ExecuteChosenDiscount(new Discount { DiscountName = "Stammgast", DiscountValue = 5 });
            Assert.Equal(15f, billing.Total, 3);
            Assert.Equal(3, billing.BillingItems.Count);
            Assert.Equal("Stammgast 5", billing.BillingItems[2].Name);

            await discount.ExecuteChosenDiscount(new Discount { DiscountValue = 50 });
            Assert.Equal(15f, billing.Total, 3);
        }

        [Fact]
        public void TheSplitSumFollowsTheItemsMovedToTheSplitAndBack()
        {
            var beer = new CompositeOrderItem { Id = 1, ProductName = "Bier", ProductPrice = 4, ProductDiscount = 1, ProductCount = 2 };
            var soup = new CompositeOrderItem { Id = 2, ProductName = "Suppe", ProductPrice = 5, ProductCount = 1 };
            var split = new SplitPaymentViewModel(null, new NoServerOrders());
            split.SetRemainingItems(new List<CompositeOrderItem> { beer, soup });

            split.TransferSplit.Execute(beer);
            split.TransferSplit.Execute(soup);
            split.TransferSplit.Execute(new CompositeOrderItem { Id = 3, ProductName = "", ProductPrice = 9, ProductCount = 1 });
            split.TransferSplit.Execute("Bier");
            Assert.Equal(13f, split.SplitSum);
            Assert.Empty(split.RemainingItemsView);

            split.TransferBack.Execute(beer);
            Assert.Equal(5f, split.SplitSum);
            Assert.Equal(new[] { soup }, split.SplitPaymentProducts);
            Assert.Equal(new[] { beer }, split.RemainingItemsView);
        }
    }
}
