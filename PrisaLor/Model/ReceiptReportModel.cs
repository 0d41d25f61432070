/*
 * Builds a sales report from sold products. ReceiptDataCreator copies company details from the
 * shared session config, fetches all sold products and optionally filters them to a date range. It
 * then aggregates them three ways: per product with a net amount, per user and per category. Each
 * set is stored as rows on one ReceiptReportModel. Product rows are ordered by the PLU looked up
 * in the session's product list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Utility;

namespace PrisaLor.Model
{
    /// <summary>
    /// Report header and body: company details, display dates plus sortable date strings, and the
    /// product, user and category row sets.
    /// </summary>
    public class ReceiptReportModel
    {
        public string CompanyName { get; set; }
        public string CompanyAdress { get; set; }
        public string CompanyZip { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyPhone { get; set; }
        public string CompanyOwner { get; set; }
        public string CompanyEmail { get; set; }
        public string CompanyTurnTaxId { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public IxnoNo.Wrappers.ReportContainer.ReceiptReportRow[] Entries { get; set; }
        public IxnoNo.Wrappers.ReportContainer.UserReportRow[] UserEntries { get; set; }
        public IxnoNo.Wrappers.ReportContainer.CategoryReportRow[] CategoryEntries { get; set; }
        public string ReturnStartDate { get; set; }
        public string ReturnEndDate { get; set; }
    }

    public static class ReceiptHelpers
    {
        /// <summary>
        /// Both bounds must be non-zero to filter; if either is 0, every sold product is used.
        /// Otherwise products are kept when startDate &lt;= Date &lt;= endDate, bounds inclusive.
        /// </summary>
        public static async Task<ReceiptReportModel[]> ReceiptDataCreator(long startDate = 0, long endDate = 0)
        {
            var model = new ReceiptReportModel()
            {
                CompanyCity = SessionDispatcher.SharedSession.CurrentConfig.CompanyCity,
                CompanyAdress = SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress,
                CompanyEmail = SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail,
                CompanyName = SessionDispatcher.SharedSession.CurrentConfig.CompanyName,
                CompanyOwner = SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner,
                CompanyPhone = SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone,
                CompanyTurnTaxId = SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId,
                CompanyZip = SessionDispatcher.SharedSession.CurrentConfig.CompanyZip
            };

            List<IxnoNo.SoldProduct> soldProducts;
            if (startDate != 0 && endDate != 0)
            {
                soldProducts =
                    (await LorsaLio.Module.PaymentModule.GetAllSoldProducts()).Where(a => a.Date >= startDate && a.Date <= endDate)
                        .ToList();
            }
            else
            {
                soldProducts = await LorsaLio.Module.PaymentModule.GetAllSoldProducts();
            }

            // Both date pairs stay null when nothing was sold. First and last are taken by list
            // position, not by the smallest or largest Date.
            if (soldProducts.Count > 0)
            {
            model.EndDate = LorsaLio.Utility.DateUtility.FromMillisecondEpoch(default(DateTime), soldProducts.Last().Date).ToString();
            model.StartDate = LorsaLio.Utility.DateUtility.FromMillisecondEpoch(default(DateTime), soldProducts.First().Date).ToString();
            // The s format specifier gives the sortable year-month-dayThour:minute:second form,
            // while the fields above use plain ToString.
            model.ReturnEndDate = $"{LorsaLio.Utility.DateUtility.FromMillisecondEpoch(default(DateTime), soldProducts.Last().Date):s}";
            model.ReturnStartDate = $"{LorsaLio.Utility.DateUtility.FromMillisecondEpoch(default(DateTime), soldProducts.First().Date):s}";
            }
            #region Generate Receipts Report


            // Groups by name, price, tax and product id together, so a product sold at two prices
            // yields two rows. Example: 3 and 2 units at 4.50 with tax 19 give count 5 and sum
            // 22.5. TaxTotal divides the sum by tax plus 100 and multiplies by 100, removing the
            // tax share: 22.5 / 119 * 100 rounds to 18.91.
            var ProductEntries = soldProducts
                .GroupBy(item => new
                {
                    item.Name,
                    item.Price,
                    item.Tax,
                    item.ProductId
                })
                .Select(relation => new
                {
                    productName = relation.Key.Name,
                    productPrice = relation.Key.Price,
                    productCount = relation.Sum(a => a.Count),
                    productTax = relation.Key.Tax,
                    productSum = relation.Sum(a => a.Count) * relation.Key.Price,
                    productId = relation.Key.ProductId
                })
                .Select(product => new { product, taxMultiplier = product.productTax + 100.0f })
                .Select(a => new IxnoNo.Wrappers.ReportContainer.ReceiptReportRow
                {
                    ProductCount = a.product.productCount,
                    ProductName = a.product.productName,
                    ProductPrice = a.product.productPrice,
                    ProductSum = a.product.productSum,
                    TaxValue = a.product.productTax,
                    ProductId = a.product.productId,
                    TaxTotal = Math.Round(a.product.productSum / a.taxMultiplier * 100.0f, 2)
                }).ToList();

            


            foreach (var product in ProductEntries)
            {
                try
                {
                    // A product id missing from the session list makes the null-conditional yield
                    // null, and int.Parse throws on null or on a non-numeric Plu. Both cases set
                    // Plu to int.MaxValue, so those rows sort after all parsed PLUs.
                    product.Plu = int.Parse(SessionDispatcher.SharedSession.Products
                        .FirstOrDefault(x => x.Id == product.ProductId)?.Plu);
                }
                catch (Exception)
                {
                    product.Plu = int.MaxValue;
                }
            }

            // Orders by Plu ascending, breaking ties by highest count first.
            model.Entries = ProductEntries.OrderBy(x => x.Plu).ThenByDescending(y => y.ProductCount).ToArray();


            // Sums Count * Price for each user name, with no tax adjustment.
            var UserEntries = soldProducts
                .GroupBy(item => new
                        {
                            item.UserName
                        })
                .Select(relation => new
                {
                    productName = relation.Key.UserName,
                    productSum = relation.Sum(a => a.Count * a.Price)
                })
                
                .Select(product => new IxnoNo.Wrappers.ReportContainer.UserReportRow
                {
                    UserSum = product.productSum,
                    UserName = product.productName
                }).ToList();

            // Sorted by user name descending, so Z comes before A.
            model.UserEntries = UserEntries.OrderByDescending(x => x.UserName).ToArray();

            // Uses the same aggregation as the user rows, keyed by category name instead.
            var CategoryEntries = soldProducts
                .GroupBy(item => new
                {
                    item.CategoryName
                })
                .Select(relation => new
                {
                    productName = relation.Key.CategoryName,
                    productSum = relation.Sum(a => a.Count * a.Price)
                })

                .Select(product => new IxnoNo.Wrappers.ReportContainer.CategoryReportRow()
                {
                    CategorySum = product.productSum,
                    CategoryName = product.productName
                }).ToList();


            // Also sorted by name descending.
            model.CategoryEntries = CategoryEntries.OrderByDescending(x => x.CategoryName).ToArray();
            #endregion

            // Always returns an array holding exactly this one model.
            return new[] { model };
        }
    }
}
