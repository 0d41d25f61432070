/*
 * Builds top-seller and worst-seller reports from sold products. Both methods fill a single report
 * model with company details from StaticConfig. They load sold products, either all of them or a
 * date range, and set the report's date fields from the first and last loaded entries. They then
 * group the entries by name and price into rows of summed counts and sums. They differ only in the
 * sort: the top report orders by count and then sum, descending, the flop report ascending, and a
 * nonzero count keeps only that many rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Utility;
using static LorsaLio.Utility.StaticHelpers;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class TopFlopReportModule
    {
        public static async Task<TopReportModel[]> GetTopModel(long startDate = 0, long endDate = 0, int count = 0)
        {
            var model = new TopReportModel
            {
                CompanyCity = StaticConfig.CompanyCity,
                CompanyAdress = StaticConfig.CompanyAdress,
                CompanyEmail = StaticConfig.CompanyEmail,
                CompanyName = StaticConfig.CompanyName,
                CompanyOwner = StaticConfig.CompanyOwner,
                CompanyPhone = StaticConfig.CompanyPhone,
                CompanyTurnTaxId = StaticConfig.CompanyTaxId,
                CompanyZip = StaticConfig.CompanyZip
            };

            List<SoldProduct> soldProductsList;
            // An endDate of 0 loads every sold product and ignores startDate; any other value
            // loads the range from startDate to endDate.
            if (endDate == 0)
            {
                soldProductsList = await PaymentModule.GetAllSoldProducts();
            }
            else
            {
                soldProductsList = await PaymentModule.GetAllSoldProductsFromDates(startDate, endDate);
            }

            // Date fields are set only when something was sold, so an empty result leaves them
            // unset; the Return variants use the sortable "s" format (year-month-day, then T and
            // hours:minutes:seconds).
            if (soldProductsList.Count > 0)
            {
                // First and last are taken in the order PaymentModule returns the list.
                model.EndDate = $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.Last().Date)}";
                model.StartDate =
                    $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.First().Date)}";
                model.ReturnStartDate =
                    $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.First().Date):s}";
                model.ReturnEndDate =
                    $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.Last().Date):s}";
            }

            // Grouping by both name and price means a product sold at two prices yields two rows;
            // entries Tea at price 2 with counts 3 and 2 become one row with count 5 and sum 10.
            var query = from item in soldProductsList
                        group item by new
                        {
                            name = item.Name,
                            price = item.Price
                        }
                into relation
                        select new
                        {
                            ProductName = relation.Key.name,
                            ProductPrice = relation.Key.price,
                            ProductCount = relation.Sum(z => z.Count),
                            ProductSum = relation.Sum(z => z.Count) * relation.Key.price
                        };

            // Projects the grouped results into TopFlopRow objects that are then sorted and
            // sliced.
            var list = query.ToList().Select(product => new TopFlopRow
            {
                ProductCount = product.ProductCount,
                ProductName = product.ProductName,
                ProductPrice = product.ProductPrice,
                ProductSum = product.ProductSum
            }).ToList();

            // A count of 0 keeps all rows; otherwise Take keeps at most count rows and returns all
            // of them when fewer exist.
            model.ReportBodyRows = count == 0 ? list.OrderByDescending(x => x.ProductCount).ThenByDescending(y => y.ProductSum).ToArray() : list.OrderByDescending(x => x.ProductCount).ThenByDescending(y => y.ProductSum).Take(count).ToArray();

            // The model is returned inside a one-element array.
            return new[] { model };
        }

        public static async Task<TopReportModel[]> GetFlopModel(long startDate = 0, long endDate = 0, int count = 0)
        {
            var model = new TopReportModel
            {
                CompanyCity = StaticConfig.CompanyCity,
                CompanyAdress = StaticConfig.CompanyAdress,
                CompanyEmail = StaticConfig.CompanyEmail,
                CompanyName = StaticConfig.CompanyName,
                CompanyOwner = StaticConfig.CompanyOwner,
                CompanyPhone = StaticConfig.CompanyPhone,
                CompanyTurnTaxId = StaticConfig.CompanyTaxId,
                CompanyZip = StaticConfig.CompanyZip
            };

            List<SoldProduct> soldProductsList;
            if (endDate == 0)
            {
                soldProductsList = await PaymentModule.GetAllSoldProducts();
            }
            else
            {
                soldProductsList = await PaymentModule.GetAllSoldProductsFromDates(startDate, endDate);
            }

            if (soldProductsList.Count > 0)
            {
                model.EndDate = $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.Last().Date)}";
                model.StartDate =
                    $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.First().Date)}";
                model.ReturnStartDate =
                    $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.First().Date):s}";
                model.ReturnEndDate =
                    $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProductsList.Last().Date):s}";
            }

            var query = from item in soldProductsList
                        group item by new
                        {
                            name = item.Name,
                            price = item.Price
                        }
                into relation
                        select new
                        {
                            ProductName = relation.Key.name,
                            ProductPrice = relation.Key.price,
                            ProductCount = relation.Sum(z => z.Count),
                            ProductSum = relation.Sum(z => z.Count) * relation.Key.price
                        };

            var list = query.ToList().Select(product => new TopFlopRow
            {
                ProductCount = product.ProductCount,
                ProductName = product.ProductName,
                ProductPrice = product.ProductPrice,
                ProductSum = product.ProductSum
            }).ToList();

            // Ascending order puts the lowest sold count first and breaks ties with the smaller
            // sum; count works as in the top report.
            model.ReportBodyRows = count == 0 ? list.OrderBy(x => x.ProductCount).ThenBy(y => y.ProductSum).ToArray() : list.OrderBy(x => x.ProductCount).ThenBy(y => y.ProductSum).Take(count).ToArray();

            return new[] { model };
        }
    }
}
