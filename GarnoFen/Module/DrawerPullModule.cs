/*
 * Produces and records drawer-pull reports. Each pull covers a contiguous range of receipt numbers
 * and is stored as a row in storage.tbl_zpayment with its start and end receipt numbers and a
 * millisecond-epoch end date. GetAllPullMarkers reads those rows, and ExecutePull, GetDrawerPull
 * and GetUserPull work out the next or latest range from the last marker. GetDrawerPull and
 * GetUserPull load all sold products and paid orders through PaymentModule, filter them to the
 * range in memory, and build a DrawerPullWeb with per-tax, per-user and per-category rows plus
 * cash totals. ExecutePull writes that result as a new row, and PrintDrawerPullReceipt renders a
 * stored pull to bytes through TemplateParser.
 */
using GarnoFen.Data.DbAdapter;
using GarnoFen.Print;
using GarnoFen.Utility;
using GarnoFen.WebModel;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
using IxnoNo;

namespace GarnoFen.Module
{
    public static class DrawerPullModule
    {
        /// <summary>
        /// Returns null for a blank number and for any exception, so callers get the same null for
        /// each of these cases: a non-numeric number, a report that matches nothing (index 0 of an
        /// empty list), or a template failure.
        /// </summary>
        public static async Task<byte[]> PrintDrawerPullReceipt(string drawerPullNumber = "")
        {
            try
            {
                if (string.IsNullOrWhiteSpace(drawerPullNumber))
                    return null;

                List<DrawerPull> GetPayments = await new DrawerPullDbAdapter(Constants.MySqlConnection).GetZPartPaymentsByReportNumber(int.Parse(drawerPullNumber));
                var payment = GetPayments[0];
                var GetPaid = await PaymentModule.GetAllPaidOrders();
                // Attaches the paid orders whose parsed receipt number lies in the stored
                // StartBonNumber..EndBonNumber range, inclusive at both ends; for example 101..150
                // keeps receipts 101 and 150.
                payment.Receipts = GetPaid.Where(a => int.Parse(a.ReceiptNumber) >= payment.StartBonNumber && int.Parse(a.ReceiptNumber) <= payment.EndBonNumber).ToList();
                List<SoldProduct> items = new List<SoldProduct>();
                // Sold products are fetched between the first and last attached receipt in list
                // order. With no receipts in range, the template gets an empty product list.
                if (payment.Receipts.Count > 0)
                    items.AddRange(await PaymentModule.GetSoldProductsBetweenBonNumbers(payment.Receipts.First().ReceiptNumber, payment.Receipts.Last().ReceiptNumber));
                payment.SoldProducts = items;
                return await TemplateParser.GetDrawerPullBytes(payment);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the latest pull ended longer ago than span. With no stored pulls,
        /// GetLastDrawerPull yields the current time, so any positive span gives false.
        /// </summary>
        public static bool CheckLastDrawerPullInterval(TimeSpan span) =>
            GetLastDrawerPull() + span < DateTime.Now;

        public static DateTime GetLastDrawerPull()
        {
            // Sorted by ENDDATE descending so that row 0 is the latest pull; only that row's
            // ENDDATE is used.
            DataTable return_l = DirectSqlToDataTable.ReturnTable(
                @"SELECT * FROM storage.tbl_zpayment ORDER BY ENDDATE DESC", null);
            // ENDDATE holds milliseconds since the epoch. An empty table falls back to now.
            var readdate = return_l.Rows.Count > 0 ? long.Parse(return_l.Rows[0]["ENDDATE"].ToString()) : DateTime.Now.ToMillisecondEpoch();
            return default(DateTime).FromMillisecondEpoch(readdate);
        }

        /// <summary>
        /// Reads every stored pull in the order the database returns the rows. ExecutePull,
        /// GetDrawerPull and GetUserPull treat the last element as the latest pull.
        /// </summary>
        public static async Task<DrawerPullDisplay[]> GetAllPullMarkers()
        {
            List<DrawerPullDisplay> toPulls = new List<DrawerPullDisplay>();
            DataTableDbAdapter db = new DataTableDbAdapter(Constants.MySqlConnection);
            DataTable tableOfRPulls = await db.GetDataTableFromQuery(@"SELECT reportNumber, StartBonNumber, EndBonNumber, enddate FROM storage.tbl_zpayment");
            // Columns are read by position, so the SELECT list must stay in the order
            // reportNumber, StartBonNumber, EndBonNumber, enddate. PullDate becomes a
            // culture-formatted string, which ExecutePull parses back with DateTime.Parse.
            foreach (DataRow row in tableOfRPulls.Rows)
                toPulls.Add(new DrawerPullDisplay
                {
                    DrawerPullNumber = int.Parse(row[0].ToString()),
                    EndReceiptNumber = int.Parse(row[2].ToString()),
                    StartReceiptNumber = int.Parse(row[1].ToString()),
                    PullDate = default(DateTime).FromMillisecondEpoch(long.Parse(row[3].ToString())).ToString()
                });
            return toPulls.ToArray();
        }

        /// <summary>
        /// Closes the receipts taken since the last pull: it works out the next pull number and
        /// receipt range, builds the report through GetDrawerPull, and inserts the result as a new
        /// row.
        /// </summary>
        public static async Task<DrawerPullWeb[]> ExecutePull(Config config)
        {
            // The 21 placeholders are filled by position from items below, so each value must sit
            // at the same position as its column in this list.
            string INSERT_PULL = "INSERT INTO storage.tbl_zpayment " +
                                "(ReportNumber, StartDate, EndDate, userid, username, TotalPrice, TotalPriceWithoutTax, TotalTax, TotalPriceCashPayment, " +
                                "TotalTaxCashPayment, TotalPriceEcPayment, TotalTaxEcPayment, TotalPriceStorno, TotalTaxPriceStorno, " +
                                "TotalStornoProductsCount, TotalInvoicesCount, TotalSoldProductsCount, CashInCashBox, totalcategoriesstatictic, StartBonNumber, EndBonNumber) VALUE(" +
                                "?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";


            DrawerPullDisplay[] DrawerPulls = await GetAllPullMarkers();
            int firstReceiptNumber = 0;
            string endDate = DateTime.Now.ToMillisecondEpoch().ToString();
            string pullNumber = "1";
            // With no earlier pull, the range starts at receipt 0, the number is 1 and the start
            // time is now. Otherwise the last pull decides; for example, if pull 4 ended at
            // receipt 120, this becomes pull 5 starting at 121, and its start time is pull 4's end
            // date, parsed back from PullDate and so only to whole seconds.
            if (DrawerPulls.Length != 0)
            {
                firstReceiptNumber = DrawerPulls[DrawerPulls.Count() - 1].EndReceiptNumber + 1;
                pullNumber = (DrawerPulls[DrawerPulls.Count() - 1].DrawerPullNumber + 1).ToString();
                endDate = DateTime.Parse(DrawerPulls[DrawerPulls.Count() - 1].PullDate).ToMillisecondEpoch().ToString();
            }
            // The range ends at the receipt number of the last paid order.
            int endReceiptNumber = int.Parse((await PaymentModule.GetLastPaidOrders()).ReceiptNumber);
            DrawerPullWeb[] newPull = await GetDrawerPull(config, firstReceiptNumber, endReceiptNumber);
            List<string> items = new List<string>();
            // endDate fills StartDate and the current time fills EndDate. userid 1 and username
            // admin are fixed, and the zeros fill the cash and EC tax, storno tax, storno count
            // and category statistic columns. StartBonNumber and EndBonNumber come from the
            // report's first and last sold product, so the next pull starts after that receipt.
            items.AddRange(new string[]
            {
                    pullNumber,
                    endDate,
                    DateTime.Now.ToMillisecondEpoch().ToString(),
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
            await DataTableDbAdapter.WriteCom(INSERT_PULL,
            items);
            return newPull;
        }

        /// <summary>
        /// Builds the report for one pull. With endReceiptNumber 0 it reports the latest stored
        /// pull's range again; otherwise it reports startReceiptNumber..endReceiptNumber inclusive.
        /// It returns null only when there are no stored pulls and no end was given.
        /// </summary>
        public static async Task<DrawerPullWeb[]> GetDrawerPull(Config config,
                                                  long startReceiptNumber = 0,
                                                  long endReceiptNumber = 0)
        {
            DrawerPullDisplay[] pulls = await GetAllPullMarkers();
            if (!pulls.Any() && endReceiptNumber == 0)
                return null;
            
            DrawerPullWeb model = new DrawerPullWeb()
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

            
            List<SoldProduct> enceries;

            // Start and end are replaced by the latest pull's range here, so the paid-order filter
            // further down uses the same bounds.
            if (endReceiptNumber == 0)
            {
                enceries = (await PaymentModule.GetAllSoldProducts()).Where(a => int.Parse(a.ReceiptNumber) >= pulls[pulls.Count() - 1].StartReceiptNumber && int.Parse(a.ReceiptNumber) <= pulls[pulls.Count() - 1].EndReceiptNumber).OrderBy(x => x.Date).ToList();
                startReceiptNumber = pulls[pulls.Count() - 1].StartReceiptNumber;
                endReceiptNumber = pulls[pulls.Count() - 1].EndReceiptNumber;
            }
            else
            {
                enceries = (await PaymentModule.GetAllSoldProducts()).Where(a => int.Parse(a.ReceiptNumber) >= startReceiptNumber && int.Parse(a.ReceiptNumber) <= endReceiptNumber).OrderBy(x => x.Date).ToList();
            }


            // At least one sold product must fall in the range, or First throws
            // InvalidOperationException. Start and end come from the earliest and latest product
            // by Date, so they can be narrower than the requested range.
            model.StartReceiptNumber = int.Parse(enceries.First().ReceiptNumber);
            model.EndReceiptNumber = int.Parse(enceries.Last().ReceiptNumber);
            model.StartDate = new DateTime().FromMillisecondEpoch(enceries.First().Date).ToString();
            model.EndDate = new DateTime().FromMillisecondEpoch(enceries.Last().Date).ToString();

            // Per-tax breakdown without CategoryId -20 lines, which are counted separately as
            // inputs and outputs. Each group's gross Price*Count is split by its rate: net =
            // round(gross / (rate + 100) * 100, 2) and tax = gross - net. For example, rate 19
            // with gross 119 gives net 100 and tax 19.
            List<DrawerTaxReportRow> rows = enceries
                .Where(product => product.CategoryId != -20)
                .GroupBy(item => new {
                    tax = item.Tax
                })
                .Select(relation => new {
                    tax = relation.Key.tax,
                    productSum = relation.Sum(x => x.Price * x.Count)
                })
                .Select(product => new
                {
                    product,
                    taxMultiplier = product.tax + 100
                })
                .Select(a => new DrawerTaxReportRow()
                {
                    WithTaxSum = a.product.productSum,
                    TaxValue = a.product.tax,
                    TaxTotal = a.product.productSum - Math.Round(a.product.productSum / a.taxMultiplier * 100, 2),
                    WithoutTax = Math.Round(a.product.productSum / a.taxMultiplier * 100, 2)
                }).ToList();

            model.Entries = rows.OrderBy(x => x.TaxValue).ToArray();

            // Gross Price*Count per user name and, below, per category name; both lists are in
            // descending name order.
            List<UserReportRow> userR = enceries.GroupBy(item => new { item.UserName })
                .Select(relation => new
                {
                    userName = relation.Key.UserName,
                    productSum = relation.Sum(a => a.Count * a.Price)
                })
                .Select(product => new UserReportRow
                {
                    UserSum = product.productSum,
                    UserName = product.userName
                })
                .ToList();

            model.UserEntries = userR.OrderByDescending(x => x.UserName).ToArray();

            List<CategoryReportRow> category = enceries.GroupBy(item => new { item.CategoryName })
                .Select(relation => new
                {
                    categoryName = relation.Key.CategoryName,
                    productSum = relation.Sum(a => a.Count * a.Price)
                })
                .Select(product => new CategoryReportRow {
                    CategorySum = product.productSum,
                    CategoryName = product.categoryName
                })
                .ToList();

            model.CategoryEntries = category.OrderByDescending(x => x.CategoryName).ToArray();

            // Same split as rows but with the CategoryId -20 lines included, so the three totals
            // below cover inputs and outputs, while Entries does not.
            List<DrawerTaxReportRow> taxes = enceries
                .GroupBy(item => new
                {
                    tax = item.Tax
                })
                .Select(relation => new
                {
                    tax = relation.Key.tax,
                    productSum = relation.Sum(x => x.Price * x.Count)
                })
                .Select(product => new
                {
                    product,
                    taxMultiplier = product.tax + 100
                })
                .Select(a => new DrawerTaxReportRow()
                {
                    WithTaxSum = a.product.productSum,
                    TaxValue = a.product.tax,
                    TaxTotal = a.product.productSum - Math.Round((double)(a.product.productSum / a.taxMultiplier * 100), 2),
                    WithoutTax = Math.Round(a.product.productSum / a.taxMultiplier * 100, 2)
                }).ToList();

            model.SumTaxed = taxes.Sum(x => x.WithTaxSum);
            model.SumWithoutTax = taxes.Sum(x => x.WithoutTax);
            model.TaxSum = taxes.Sum(x => x.TaxTotal);

            // ProductsCount counts product lines, not units. Inputs and outputs are CategoryId -20
            // lines split by the sign of Price, and their sums use Price alone without Count.
            model.ProductsCount = enceries.Count();
            model.InputCount = enceries.Count(x => x.CategoryId == -20 && x.Price > 0);
            model.OutputCount = enceries.Count(x => x.CategoryId == -20 && x.Price < 0);
            model.InputSum = enceries.Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);
            model.OutputSum = enceries.Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);


            // Paid orders are filtered with the final start and end bounds, which in the reprint
            // case are the latest pull's.
            List<PaidOrders> paidOrderses = (await PaymentModule.GetAllPaidOrders()).Where(a => int.Parse(a.ReceiptNumber) >= startReceiptNumber && int.Parse(a.ReceiptNumber) <= endReceiptNumber).ToList();
            try
            {
                // Looks up the stored pull that ends at endReceiptNumber. When none does, as for a
                // range ExecutePull has not yet written, First throws and ReportNumber becomes 1.
                model.ReportNumber = endReceiptNumber == 0 ? pulls.Last().DrawerPullNumber : pulls.First(x => x.EndReceiptNumber == endReceiptNumber).DrawerPullNumber;
            }
            catch (Exception) { model.ReportNumber = 1; }

            // A PaymentMode containing "Cash" (case-sensitive) counts as cash, and any other mode
            // as electronic. Both sums take only positive Summ, while CanceledSum takes every
            // reversal in the range whatever its mode.
            model.CashSum = paidOrderses.Where(x => x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
            model.ElectronicCashSum = paidOrderses.Where(x => !x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
            model.CanceledSum = paidOrderses.Where(x => x.IsReversal).Sum(x => x.Summ);
            model.ReceiptsCount = paidOrderses.Count();

            model.Pulls = pulls;

            // CashInDrawer also includes non-positive cash Summ; for example, cash orders of 50
            // and -10 give CashSum 50 and CashInDrawer 40.
            model.CashInDrawer = paidOrderses.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);

            return new[] { model };
        }

        /// <summary>
        /// Builds the same report as GetDrawerPull for the receipts after the latest pull, limited
        /// to sold products whose UserId and paid orders whose PersonnelId equal userId. Nothing is
        /// written.
        /// </summary>
        public static async Task<DrawerPullWeb[]> GetUserPull(Config config, int userId)
        {
            DrawerPullDisplay[] pulls = await GetAllPullMarkers();
            int startReceiptNumber;
            // With no stored pull, the range starts at the first paid order's receipt, which needs
            // at least one paid order. Otherwise it starts right after the latest pull's end
            // receipt.
            if(!pulls.Any())
            {
                List<PaidOrders> allPaidOrders = await PaymentModule.GetAllPaidOrders();
                startReceiptNumber = int.Parse(allPaidOrders.First().ReceiptNumber);
            }
            else
            {
                startReceiptNumber = pulls.Last().EndReceiptNumber + 1;
            }
            
            DrawerPullWeb model = new DrawerPullWeb()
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


            List<PaidOrders> paidOrders = await PaymentModule.GetAllPaidOrders();
            // The range ends at the last paid order in list order; a receipt number of 0 returns
            // null.
            int endReceiptNumber = int.Parse(paidOrders.Last().ReceiptNumber);

            if (endReceiptNumber == 0)
                return null;

            // The receipt range filter runs over all users before narrowing to userId. Null is
            // returned when the user has no sold products in the range.
            List<SoldProduct> enceries = (await PaymentModule.GetAllSoldProducts())
                .Where(a => int.Parse(a.ReceiptNumber) >= startReceiptNumber && int.Parse(a.ReceiptNumber) <= endReceiptNumber).OrderBy(x => x.Date).ToList()
                .Where(y => y.UserId == userId).ToList();

            if (!enceries.Any())
                return null;

            model.StartReceiptNumber = int.Parse(enceries.First().ReceiptNumber);
            model.EndReceiptNumber = int.Parse(enceries.Last().ReceiptNumber);
            model.StartDate = new DateTime().FromMillisecondEpoch(enceries.First().Date).ToString();
            model.EndDate = new DateTime().FromMillisecondEpoch(enceries.Last().Date).ToString();

            List<DrawerTaxReportRow> rows = enceries
                .Where(product => product.CategoryId != -20)
                .GroupBy(item => new
                {
                    tax = item.Tax
                })
                .Select(relation => new
                {
                    tax = relation.Key.tax,
                    productSum = relation.Sum(x => x.Price * x.Count)
                })
                .Select(product => new
                {
                    product,
                    taxMultiplier = product.tax + 100
                })
                .Select(a => new DrawerTaxReportRow()
                {
                    WithTaxSum = a.product.productSum,
                    TaxValue = a.product.tax,
                    TaxTotal = a.product.productSum - Math.Round((double)(a.product.productSum / a.taxMultiplier * 100), 2),
                    WithoutTax = Math.Round(a.product.productSum / a.taxMultiplier * 100, 2)
                }).ToList();

            model.Entries = rows.OrderBy(x => x.TaxValue).ToArray();

            // Grouped by name even though every line has the same UserId, so one user appears as
            // several rows if the lines carry different UserName values.
            var fik = enceries.GroupBy(item => new { item.UserName })
                .Select(relation => new
                {
                    userName = relation.Key.UserName,
                    productSum = relation.Sum(a => a.Count * a.Price)
                });

            List<UserReportRow> userR = new List<UserReportRow>();

            foreach (var product in fik)
            {
                userR.Add(new UserReportRow()
                {
                    UserSum = product.productSum,
                    UserName = product.userName
                });
            }

            model.UserEntries = userR.OrderByDescending(x => x.UserName).ToArray();

            List<CategoryReportRow> category = enceries.GroupBy(item => new { item.CategoryName })
                .Select(relation => new
                {
                    categoryName = relation.Key.CategoryName,
                    productSum = relation.Sum(a => a.Count * a.Price)
                })
                .Select(product => new CategoryReportRow
                {
                    CategorySum = product.productSum,
                    CategoryName = product.categoryName
                })
                .ToList();

            model.CategoryEntries = category.OrderByDescending(x => x.CategoryName).ToArray();

            List<DrawerTaxReportRow> taxes = enceries
                .GroupBy(item => new
                {
                    tax = item.Tax
                })
                .Select(relation => new
                {
                    tax = relation.Key.tax,
                    productSum = relation.Sum(x => x.Price * x.Count)
                })
                .Select(product => new
                {
                    product,
                    taxMultiplier = product.tax + 100
                })
                .Select(a => new DrawerTaxReportRow()
                {
                    WithTaxSum = a.product.productSum,
                    TaxValue = a.product.tax,
                    TaxTotal = a.product.productSum - Math.Round((double)(a.product.productSum / a.taxMultiplier * 100), 2),
                    WithoutTax = Math.Round(a.product.productSum / a.taxMultiplier * 100, 2)
                }).ToList();

            model.SumTaxed = taxes.Sum(x => x.WithTaxSum);
            model.SumWithoutTax = taxes.Sum(x => x.WithoutTax);
            model.TaxSum = taxes.Sum(x => x.TaxTotal);

            model.ProductsCount = enceries.Count();
            model.InputCount = enceries.Count(x => x.CategoryId == -20 && x.Price > 0);
            model.OutputCount = enceries.Count(x => x.CategoryId == -20 && x.Price < 0);
            model.InputSum = enceries.Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);
            model.OutputSum = enceries.Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);

            // Unlike GetDrawerPull, the payment sums below have no Summ > 0 filter, so CashSum and
            // CashInDrawer come out equal here.
            List<PaidOrders> paidOrderses = (await PaymentModule.GetAllPaidOrders()).Where(a => int.Parse(a.ReceiptNumber) >= startReceiptNumber && int.Parse(a.ReceiptNumber) <= endReceiptNumber && a.PersonnelId == userId).ToList();
            try
            {
                // endReceiptNumber is the current last receipt, and any matching stored pull would
                // leave the range empty and return null above. So in practice First throws and
                // ReportNumber falls back to 1.
                model.ReportNumber = endReceiptNumber == 0 ? pulls.Last().DrawerPullNumber : pulls.First(x => x.EndReceiptNumber == endReceiptNumber).DrawerPullNumber;
            }
            catch (Exception) { model.ReportNumber = 1; }

            model.CashSum = paidOrderses.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            model.ElectronicCashSum = paidOrderses.Where(x => !x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            model.CanceledSum = paidOrderses.Where(x => x.IsReversal).Sum(x => x.Summ);
            model.ReceiptsCount = paidOrderses.Count();

            model.Pulls = pulls;

            model.CashInDrawer = paidOrderses.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);

            return new[] { model };
        }
    }
}
