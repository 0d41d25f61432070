/*
 * Builds drawer-pull reports from paid orders and sold products, and records new pulls in
 * storage.tbl_zpayment. Each stored row acts as a marker holding a report number, a receipt-number
 * range and an end time in millisecond epoch. GetAllPullMarkers reads these markers, and
 * ExecutePull takes the next range as the receipts after the last marker's end. GetDrawerPull and
 * GetUserPull group sold products into tax, user and category rows and add payment totals. The
 * Print methods attach receipts and sold products to a DrawerPull and hand it to TemplateParser
 * for printable bytes. Receipt numbers are strings on orders and products and are parsed to int
 * for range comparisons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Print;
using LorsaLio.Utility;
using LorsaLio.WebModel;
using IxnoNo;
using IxnoNo.Wrappers;

namespace LorsaLio.Module
{
    /// <summary>
    /// Holds no state of its own; each method queries the database or PaymentModule on every call,
    /// so results reflect the tables at call time.
    /// </summary>
    public static class DrawerPullModule
    {
        /// <summary>
        /// Reprints a stored pull by its report number. Returns null when the number is blank and
        /// also when anything throws, such as a non-numeric number, no row for that number or a
        /// failing query, so callers cannot tell these cases apart. fakeStartCash and pressReport
        /// are passed to the template unchanged.
        /// </summary>
        public static async Task<byte[]> PrintDrawerPullReceipt(string drawerPullNumber = "", float fakeStartCash = 0, PressReportModel pressReport = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(drawerPullNumber))
                {
                    return null;
                }

                var pulls = await new DrawerPullDbAdapter(Constants.MySqlConnection).GetZPartPaymentsByReportNumber(
                            int.Parse(drawerPullNumber));

                // Only the first row returned for the report number is used; an empty result
                // throws here and ends in the null return.
                var payment = pulls[0];
                var receipts =
                    await PaymentModule.GetPaidOrdersByNumbersAsync(payment.StartBonNumber, payment.EndBonNumber);

                //get receipts for drawerpul
                payment.Receipts = receipts.ToList();

                List<SoldProduct> soldProducts = new List<SoldProduct>();
                // Sold products are fetched only when there is at least one receipt. Their range
                // runs from the first to the last receipt in the order returned, so an empty
                // period renders with an empty product list instead of failing.
                if (payment.Receipts.Count > 0)
                {
                    soldProducts.AddRange(await PaymentModule.GetSoldProductsBetweenBonNumbers(payment.Receipts.First().ReceiptNumber, payment.Receipts.Last().ReceiptNumber));
                }
                payment.SoldProducts = soldProducts;

                return await TemplateParser.GetDrawerPullBytes(payment, fakeStartCash, pressReport);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Renders a DrawerPull already in memory. The passed object is modified in place: its
        /// Receipts and SoldProducts are replaced before rendering, and any exception gives null.
        /// </summary>
        public static async Task<byte[]> PrintDrawerPullReceipt(DrawerPull pull)
        {
            try
            {
                var payment = pull;
                // All paid orders are loaded and filtered in memory rather than queried by range.
                var receipts =
                    await PaymentModule.GetAllPaidOrders();

                // Keeps orders whose numeric receipt number lies in StartBonNumber..EndBonNumber,
                // both ends included; with 100..105, receipt "105" stays and "106" is dropped. A
                // receipt number that is not an integer throws, and the method returns null.
                payment.Receipts = receipts.Where(a=>Int32.Parse(a.ReceiptNumber) >= payment.StartBonNumber && Int32.Parse(a.ReceiptNumber) <= payment.EndBonNumber).ToList();

                List<SoldProduct> soldProducts = new List<SoldProduct>();
                if (payment.Receipts.Count > 0)
                {
                    soldProducts.AddRange(await PaymentModule.GetSoldProductsBetweenBonNumbers(payment.Receipts.First().ReceiptNumber, payment.Receipts.Last().ReceiptNumber));
                }
                payment.SoldProducts = soldProducts;

                return await TemplateParser.GetDrawerPullBytes(payment);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gathers receipts and products the same way as the DrawerPull overload of
        /// PrintDrawerPullReceipt but renders with the statistic template; it also mutates the
        /// passed pull and returns null on any exception.
        /// </summary>
        public static async Task<byte[]> PrintStatisticReceipt(DrawerPull pull)
        {
            try
            {
                var payment = pull;
                var receipts =
                    await PaymentModule.GetAllPaidOrders();

                payment.Receipts = receipts.Where(a => Int32.Parse(a.ReceiptNumber) >= payment.StartBonNumber && Int32.Parse(a.ReceiptNumber) <= payment.EndBonNumber).ToList();

                List<SoldProduct> soldProducts = new List<SoldProduct>();
                if (payment.Receipts.Count > 0)
                {
                    soldProducts.AddRange(await PaymentModule.GetSoldProductsBetweenBonNumbers(payment.Receipts.First().ReceiptNumber, payment.Receipts.Last().ReceiptNumber));
                }
                payment.SoldProducts = soldProducts;

                return await TemplateParser.GetStatisticBytes(payment);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when more than span has passed since the last pull ended. Example: last pull at
        /// 08:00, span of 12 hours and now 21:00 gives 20:00 &lt; 21:00, so true. With no stored
        /// pulls the last pull counts as the current time, so a positive span gives false.
        /// </summary>
        public static bool CheckLastDrawerPullInterval(TimeSpan span)
        {
            return (GetLastDrawerPull() + span) < DateTime.Now;
        }

        public static DateTime GetLastDrawerPull()
        {
            // Sorting descending puts the latest end time in row 0; the whole table is read,
            // though only that row is used.
            var drawerPulls = DirectSqlToDataTable.ReturnTable("SELECT * FROM storage.tbl_zpayment ORDER BY ENDDATE DESC", null);

            // ENDDATE holds a millisecond epoch parsed from the cell's string form; an empty table
            // falls back to the current time, so callers get a DateTime instead of an exception.
            var lastDrawerPull = drawerPulls.Rows.Count != 0
                ? long.Parse(drawerPulls.Rows[0]["ENDDATE"].ToString())
                : DateUtility.ToMillisecondEpoch(DateTime.Now);

            return DateUtility.FromMillisecondEpoch(default(DateTime), lastDrawerPull);
        }

        /// <summary>
        /// Returns one display entry per stored pull, in the order the query yields rows.
        /// </summary>
        public static async Task<DrawerPullDisplay[]> GetAllPullMarkers()
        {
            List<DrawerPullDisplay> toPulls = new List<DrawerPullDisplay>();
            DataTable tbl_zPayment =
                await
                    new DataTableDbAdapter(Constants.MySqlConnection).GetDataTableFromQuery(
                        "SELECT reportNumber, StartBonNumber, EndBonNumber, enddate FROM storage.tbl_zpayment");

            // Columns are read by position to match the SELECT list: 0 report number, 1 start
            // receipt, 2 end receipt, 3 end date. Reordering the SELECT would swap fields, and a
            // null or non-numeric cell throws.
            foreach (DataRow tbl_zPaymentRow in tbl_zPayment.Rows)
            {
                // PullDate is kept as a string formatted in the current culture; ExecutePull
                // parses it back with DateTime.Parse, which depends on that same culture.
                toPulls.Add(new DrawerPullDisplay()
                {
                    DrawerPullNumber = int.Parse(tbl_zPaymentRow[0].ToString()),
                    EndReceiptNumber = int.Parse(tbl_zPaymentRow[2].ToString()),
                    StartReceiptNumber = int.Parse(tbl_zPaymentRow[1].ToString()),
                    PullDate =
                        DateUtility.FromMillisecondEpoch(default(DateTime), long.Parse(tbl_zPaymentRow[3].ToString())).ToString()
                });
            }
            return toPulls.ToArray();
        }

        /// <summary>
        /// Closes the current period. It derives the next report number and receipt range from the
        /// last marker, builds the report through GetDrawerPull, inserts it as a new tbl_zpayment
        /// row and returns the report.
        /// </summary>
        public static async Task<DrawerPullWeb[]> ExecutePull(Config config)
        {
            // The 21 placeholders are positional, so the value list below must keep exactly this
            // column order.
            string insertPull =
                "INSERT INTO storage.tbl_zpayment (ReportNumber, StartDate, EndDate, userid, username, TotalPrice, TotalPriceWithoutTax, TotalTax, TotalPriceCashPayment, TotalTaxCashPayment, TotalPriceEcPayment, TotalTaxEcPayment, TotalPriceStorno, TotalTaxPriceStorno, TotalStornoProductsCount, TotalInvoicesCount, TotalSoldProductsCount, CashInCashBox, totalcategoriesstatictic, StartBonNumber, EndBonNumber) VALUE(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

            var pullMarkers = await GetAllPullMarkers();

            // Defaults for the very first pull: receipts from 0, report number 1 and start time
            // now.
            var firstReceiptNumber = 0;
            var endDate = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
            var pullNumber = "1";
            // With existing markers, the new range starts one past the last marker's end receipt,
            // so a last end of 250 gives 251, and the report number is the last number plus one.
            // The start time is the last pull's end time read back from its display string, which
            // drops any sub-second part.
            if (pullMarkers.Length != 0)
            {
                firstReceiptNumber = pullMarkers[pullMarkers.Count() - 1].EndReceiptNumber + 1;
                pullNumber = (pullMarkers[pullMarkers.Count() - 1].DrawerPullNumber + 1).ToString();
                endDate = DateUtility.ToMillisecondEpoch(DateTime.Parse(pullMarkers[pullMarkers.Count() - 1].PullDate)).ToString();
            }

            // The range ends at the receipt number of the latest paid order, parsed to int.
            var lastPaidOrders = await PaymentModule.GetLastPaidOrders();
            var lastReceiptNumber = int.Parse(lastPaidOrders.ReceiptNumber);

            // The range is passed explicitly, so GetDrawerPull takes its else branch; if that
            // range has no sold products it throws and nothing is inserted.
            var newPull = await GetDrawerPull(config, firstReceiptNumber, lastReceiptNumber);

            List<string> pullValues = new List<string>();
            // Values follow the insert's column order. The previous end time goes into StartDate
            // and now goes into EndDate, and user id 1 and user name admin are fixed. Zeros go to
            // the cash and EC tax, storno tax, storno product count and categories statistic
            // columns. StartBonNumber and EndBonNumber come from the model's bounds found from
            // sold products, not from firstReceiptNumber. Sums are formatted with ToString in the
            // current culture.
            pullValues.AddRange(new string[]
            {
                pullNumber,
                endDate,
                DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                1.ToString(),
                "admin",
                newPull[0].SumTaxed.ToString(),
                newPull[0].SumWithoutTax.ToString(),
                newPull[0].TaxSum.ToString(),
                newPull[0].CashSum.ToString(),
                0.ToString(),
                newPull[0].ElectronicCashSum.ToString(),
                0.ToString(),
                    newPull[0].CanceledSum.ToString(),
                0.ToString(),
                0.ToString(),
                newPull[0].ReceiptsCount.ToString(),
                newPull[0].ProductsCount.ToString(),
                newPull[0].CashInDrawer.ToString(),
                0.ToString(),
                    newPull[0].StartReceiptNumber.ToString(),
               newPull[0].EndReceiptNumber.ToString()
            });
            // The row is written only after the report is fully built, so a failure above leaves
            // the table unchanged.
            await DataTableDbAdapter.WriteCom(insertPull, pullValues);
            return newPull;
        }

        /// <summary>
        /// Builds one report for a receipt range. With endReceiptNumber 0 it reuses the last stored
        /// pull's range; otherwise it uses the given bounds. It returns null only when no pulls
        /// exist and no end is given, and an empty range makes First throw out of the method.
        /// </summary>
        public static async Task<DrawerPullWeb[]> GetDrawerPull(Config config, long startReceiptNumber = 0, long endReceiptNumber = 0)
        {
            var pulls = await GetAllPullMarkers();

            if (!pulls.Any() && endReceiptNumber == 0)
            {
                return null;
            }
            // Company fields are copied from config for the printed header.
            var model = new DrawerPullWeb()
            {
                CompanyCity = config.CompanyCity,
                CompanyAdress = config.CompanyAdress,
                CompanyEmail = config.CompanyEmail,
                CompanyName = config.CompanyName,
                CompanyOwner = config.CompanyOwner,
                CompanyPhone = config.CompanyPhone,
                CompanyTurnTaxId = config.CompanyTaxId,
                CompanyZip = config.CompanyZip
            };

            List<SoldProduct> soldProducts;
            if (endReceiptNumber == 0)
            {
                // Reprint case: the range and both bounds come from the last marker, so the later
                // queries use that marker's numbers.
                var soldProductsInRange = await PaymentModule.GetSoldProductsBetweenBonNumbers(pulls[pulls.Count() - 1].StartReceiptNumber.ToString(),
                    pulls[pulls.Count() - 1].EndReceiptNumber.ToString());
                // Products are ordered by Date, so the first and last entries below are the
                // earliest and latest sales, not the lowest and highest receipt numbers.
                soldProducts = soldProductsInRange.OrderBy(x => x.Date).ToList();
                startReceiptNumber = pulls[pulls.Count() - 1].StartReceiptNumber;
                endReceiptNumber = pulls[pulls.Count() - 1].EndReceiptNumber;
            }
            else
            {
                var soldProductsInRange =
                    await
                        PaymentModule.GetSoldProductsBetweenBonNumbers(startReceiptNumber.ToString(), endReceiptNumber.ToString());
                soldProducts = soldProductsInRange.OrderBy(x => x.Date).ToList();
            }
            // The reported receipt and date bounds come from the sold products found and may be
            // narrower than the requested range.
            model.StartReceiptNumber = int.Parse(soldProducts.First().ReceiptNumber);
            model.EndReceiptNumber = int.Parse(soldProducts.Last().ReceiptNumber);

            model.EndDate =
                       DateUtility.FromMillisecondEpoch(default(DateTime), soldProducts.Last().Date).ToString();
            model.StartDate = DateUtility.FromMillisecondEpoch(default(DateTime), soldProducts.First().Date).ToString();

            // Groups taxable products by rate, leaving out rows with category -20, and splits each
            // gross sum into net and tax. Example: rate 19 with sum 119 gives multiplier 119, net
            // round(119 / 119 × 100, 2) = 100.00 and tax 119 − 100.00 = 19.00. Tax is taken as the
            // remainder, so net plus tax equals the gross sum exactly.
            var drawerTaxReportRows = soldProducts.Where(product => product.CategoryId != -20).GroupBy(item => item.Tax).Select(relation => new
            {
                ProductTax = relation.Key,
                ProductSum = relation.Sum(x => x.Price * x.Count)
            }).Select(product => new
            {
                product,
                taxMultiplier = product.ProductTax + 100
            }).Select(a => new DrawerTaxReportRow
            {
                WithTaxSum = a.product.ProductSum,
                TaxValue = a.product.ProductTax,
                TaxTotal = a.product.ProductSum - Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2),
                WithoutTax = (Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2))
            }).ToList();
            // Entries are sorted by ascending tax rate.
            model.Entries = drawerTaxReportRows.OrderBy(x => x.TaxValue).ToArray();

            // Gross sales per user name as the sum of Count × Price, including category -20 rows,
            // sorted by name in descending order.
            var userGrowthStatistic = soldProducts.GroupBy(item => item.UserName).Select(relation => new
            {
                UserName = relation.Key,
                ProductSum = relation.Sum(a => a.Count * a.Price)
            }).Select(product => new UserReportRow
            {
                UserSum = product.ProductSum,
                UserName = product.UserName
            }).ToList();
            model.UserEntries = userGrowthStatistic.OrderByDescending(x => x.UserName).ToArray();

            // Gross sales per category name, also sorted by name in descending order.
            var categoryGrowthStatistic = soldProducts.GroupBy(item => item.CategoryName).Select(relation => new
            {
                CategoryName = relation.Key,
                ProductSum = relation.Sum(a => a.Count * a.Price)
            }).Select(product => new CategoryReportRow
            {
                CategorySum = product.ProductSum,
                CategoryName = product.CategoryName
            }).ToList();
            model.CategoryEntries = categoryGrowthStatistic.OrderByDescending(x => x.CategoryName).ToArray();

            // Builds the same per-rate rows again to feed the totals below.
            var drawerTaxes = soldProducts.Where(x => x.CategoryId != -20).GroupBy(item => item.Tax).Select(relation => new
            {
                ProductTax = relation.Key,
                ProductSum = relation.Sum(x => x.Price * x.Count)
            }).Select(product => new
            {
                product,
                taxMultiplier = product.ProductTax + 100
            }).Select(a => new DrawerTaxReportRow
            {
                WithTaxSum = a.product.ProductSum,
                TaxValue = a.product.ProductTax,
                TaxTotal = a.product.ProductSum - Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2),
                WithoutTax = (Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2))
            }).ToList();

            // Totals add up the per-rate rows, so SumWithoutTax is a sum of already rounded nets
            // and SumTaxed leaves out category -20 rows.
            model.SumTaxed = drawerTaxes.Sum(x => x.WithTaxSum);
            model.SumWithoutTax = drawerTaxes.Sum(x => x.WithoutTax);
            model.TaxSum = drawerTaxes.Sum(x => x.TaxTotal);
            model.ProductsCount = soldProducts.Count();
            // Category -20 rows are counted separately: positive prices as inputs and negative
            // prices as outputs, so OutputSum is zero or negative. These sums use Price alone,
            // without Count.
            model.InputCount = soldProducts.Count(x => x.CategoryId == -20 && x.Price > 0);
            model.OutputCount = soldProducts.Count(x => x.CategoryId == -20 && x.Price < 0);
            model.InputSum = soldProducts.Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);
            model.OutputSum = soldProducts.Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);

            // Paid orders use startReceiptNumber and endReceiptNumber as passed, or as replaced in
            // the reprint branch, not the bounds found from sold products.
            var paidOrderList =
                await PaymentModule.GetPaidOrdersByNumbersAsync(startReceiptNumber, endReceiptNumber);
            try
            {
                // The report number is that of the marker whose end matches endReceiptNumber. If
                // no marker ends there yet, as in ExecutePull, First throws and the number falls
                // back to 1; ExecutePull stores its own pull number instead.
                model.ReportNumber = endReceiptNumber == 0
                    ? pulls.Last().DrawerPullNumber
                    : pulls.First(x => x.EndReceiptNumber == endReceiptNumber).DrawerPullNumber;
            }
            catch (Exception)
            {
                model.ReportNumber = 1;
            }

            // EcTax adds the tax part of the products on each EC-card order, skipping orders whose
            // level detail text is Input//Output. Example: 2 × 11.90 at rate 19 gives 23.80 −
            // 23.80 / 119 × 100 = 3.80. Products are matched by PaymentOrderNumber, so every
            // product of that order counts.
            foreach (var paidOrders in paidOrderList.Where(y => y.PaymentMode.Equals(PaidOrders.PaymentModeEcCard) && !y.LevelDetailText.Equals("Input//Output")))
            {
                model.EcTax +=
                    soldProducts.Where(
                        y => y.PaymentOrderNumber.Equals(paidOrders.PaymentOrdersNumber))
                        .Sum(
                            b => b.Count * b.Price - b.Count * b.Price / (b.Tax + 100) * 100);
            }

            // CashSum counts only positive cash orders whose level detail is not -20.
            // ElectronicCashSum takes positive orders of any other mode. CanceledSum adds
            // reversals with their stored sign.
            model.CashSum =
                paidOrderList.Where(x => x.PaymentMode.Contains("Cash") && x.LevelDetailId != -20 && x.Summ > 0).Sum(x => x.Summ);
            model.ElectronicCashSum =
                paidOrderList.Where(x => !x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
            model.CanceledSum = paidOrderList.Where(x => x.IsReversal).Sum(x => x.Summ);
            model.ReceiptsCount = paidOrderList.Count();
            model.Pulls = pulls;
            // Unlike CashSum, CashInDrawer takes every cash order regardless of sign or level
            // detail, so inputs, outputs and reversals paid in cash all change it.
            model.CashInDrawer = paidOrderList.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            return new[] { model };
        }

        /// <summary>
        /// Builds a report of one user's sales, from the receipt after the last marker's end up to
        /// the latest paid order. Returns null when the latest receipt number is 0 or when the user
        /// has no sales in that range.
        /// </summary>
        public static async Task<DrawerPullWeb[]> GetUserPull(Config config, int userId)
        {
            var pulls = await GetAllPullMarkers();
            int startReceiptNumber;

            // With no pulls yet, the range starts at the first paid order; an empty order list
            // throws here.
            if (!pulls.Any())
            {
                var buf1 = await PaymentModule.GetAllPaidOrders();
                startReceiptNumber = int.Parse(buf1.First().ReceiptNumber);
            }
            else
            {
                startReceiptNumber = pulls.Last().EndReceiptNumber + 1;
            }

            var model = new DrawerPullWeb()
            {
                CompanyCity = config.CompanyCity,
                CompanyAdress = config.CompanyAdress,
                CompanyEmail = config.CompanyEmail,
                CompanyName = config.CompanyName,
                CompanyOwner = config.CompanyOwner,
                CompanyPhone = config.CompanyPhone,
                CompanyTurnTaxId = config.CompanyTaxId,
                CompanyZip = config.CompanyZip
            };
            // Paid orders are loaded again to find the range end, taking the last one in the order
            // returned.
            var tmp = await PaymentModule.GetAllPaidOrders();

            var endReceiptNumber = Int32.Parse(tmp.Last().ReceiptNumber);
            if (endReceiptNumber == 0)
            {
                return null;
            }

            // Loads every sold product and filters in memory, first by receipt range and then by
            // UserId.
            var soldProducts = await PaymentModule.GetAllSoldProducts();

            var sales = soldProducts.Where(a => int.Parse(a.ReceiptNumber) >= startReceiptNumber &&
                                          int.Parse(a.ReceiptNumber) <= endReceiptNumber).OrderBy(x => x.Date).ToList()
                .Where(y => y.UserId == userId).ToList();

            if (!sales.Any())
            {
                return null;
            }

            // Bounds and dates come from the user's earliest and latest sales by Date.
            model.StartReceiptNumber = int.Parse(sales.First().ReceiptNumber);
            model.EndReceiptNumber = int.Parse(sales.Last().ReceiptNumber);

            model.StartDate =
                DateUtility.FromMillisecondEpoch(default(DateTime), sales.First().Date).ToString();
            model.EndDate = DateUtility.FromMillisecondEpoch(default(DateTime), sales.Last().Date).ToString();

            // Uses the same per-rate split as GetDrawerPull; for example, sum 107 at rate 7 gives
            // net 100.00 and tax 7.00.
            var drawerTaxReportRows = sales.Where(product => product.CategoryId != -20).GroupBy(item => item.Tax).Select(relation => new
            {
                ProductTax = relation.Key,
                ProductSum = relation.Sum(x => x.Price * x.Count)
            }).Select(product => new
            {
                product,
                taxMultiplier = product.ProductTax + 100
            }).Select(a => new DrawerTaxReportRow
            {
                WithTaxSum = a.product.ProductSum,
                TaxValue = a.product.ProductTax,
                TaxTotal = a.product.ProductSum - Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2),
                WithoutTax = (Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2))
            }).ToList();

            model.Entries = drawerTaxReportRows.OrderBy(x => x.TaxValue).ToArray();


            // All sales here share one user id, so this gives one row unless that id's sales carry
            // different user names.
            var salesByUser = sales.GroupBy(item => item.UserName).Select(relation => new
            {
                UserName = relation.Key,
                ProductSum = relation.Sum(a => a.Count * a.Price)
            });

            var userGrowthStatistic = new List<UserReportRow>();
            foreach (var product in salesByUser)
            {
                userGrowthStatistic.Add(new UserReportRow
                {
                    UserSum = product.ProductSum,
                    UserName = product.UserName
                });
            }
                
            model.UserEntries = userGrowthStatistic.OrderByDescending(x => x.UserName).ToArray();

            // Gross sales per category for this user, sorted by name in descending order.
            var categoryGrowthStatistic = sales.GroupBy(item => item.CategoryName).Select(relation => new
            {
                CategoryName = relation.Key,
                ProductSum = relation.Sum(a => a.Count * a.Price)
            }).Select(product => new CategoryReportRow
            {
                CategorySum = product.ProductSum,
                CategoryName = product.CategoryName
            }).ToList();

            model.CategoryEntries = categoryGrowthStatistic.OrderByDescending(x => x.CategoryName).ToArray();

            // Builds the per-rate rows again to feed the totals below.
            var drawerTaxes = sales.Where(y => y.CategoryId != -20).GroupBy(item => item.Tax).Select(relation => new
            {
                ProductTax = relation.Key,
                ProductSum = relation.Sum(x => x.Price * x.Count)
            }).Select(product => new
            {
                product,
                taxMultiplier = product.ProductTax + 100
            }).Select(a => new DrawerTaxReportRow
            {
                WithTaxSum = a.product.ProductSum,
                TaxValue = a.product.ProductTax,
                TaxTotal = a.product.ProductSum - Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2),
                WithoutTax = (Math.Round(a.product.ProductSum / a.taxMultiplier * 100, 2))
            }).ToList();

            model.SumTaxed = drawerTaxes.Sum(x => x.WithTaxSum);
            model.SumWithoutTax = drawerTaxes.Sum(x => x.WithoutTax);
            model.TaxSum = drawerTaxes.Sum(x => x.TaxTotal);
            // Input and output counts and sums follow the same category -20 rule as GetDrawerPull.
            model.ProductsCount = sales.Count;
            model.InputCount = sales.Count(x => x.CategoryId == -20 && x.Price > 0);
            model.OutputCount = sales.Count(x => x.CategoryId == -20 && x.Price < 0);
            model.InputSum = sales.Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);
            model.OutputSum = sales.Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);

            // Orders are limited to the range and to PersonnelId equal to userId, so the totals
            // below cover only this user.
            var paidOrderList =
                (await PaymentModule.GetAllPaidOrders()).Where(
                    a =>
                        Int32.Parse(a.ReceiptNumber) >= startReceiptNumber &&
                        Int32.Parse(a.ReceiptNumber) <= endReceiptNumber && a.PersonnelId == userId).ToList();
            try
            {
                // Falls back to 1 when no marker ends at endReceiptNumber, including when there
                // are no markers at all.
                model.ReportNumber = endReceiptNumber == 0
                    ? pulls.Last().DrawerPullNumber
                    : pulls.First(x => x.EndReceiptNumber == endReceiptNumber).DrawerPullNumber;
            }
            catch (Exception)
            {
                model.ReportNumber = 1;
            }

            // EC-card tax per order is computed as in GetDrawerPull, but only over this user's
            // sales.
            foreach (var paidOrders in paidOrderList.Where(y => y.PaymentMode.Equals(PaidOrders.PaymentModeEcCard) && !y.LevelDetailText.Equals("Input//Output")))
            {
                model.EcTax +=
                    sales.Where(
                        y => y.PaymentOrderNumber.Equals(paidOrders.PaymentOrdersNumber))
                        .Sum(
                            b => b.Count * b.Price - b.Count * b.Price / (b.Tax + 100) * 100);
            }

            // Unlike GetDrawerPull, these sums take orders of any sign and level detail, so
            // CashSum always equals CashInDrawer here.
            model.CashSum =
                paidOrderList.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            model.ElectronicCashSum =
                paidOrderList.Where(x => !x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            model.CanceledSum = paidOrderList.Where(x => x.IsReversal).Sum(x => x.Summ);
            model.ReceiptsCount = paidOrderList.Count;
            model.Pulls = pulls;
            model.CashInDrawer = paidOrderList.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            return new[] { model };
        }
    }
}
