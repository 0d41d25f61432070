/*
 * Builds cash-drawer pull and ledger reports from sold products and paid orders, and records each
 * pull as a row in storage.tbl_zpayment. GetAllPullMarkers reads those rows, and the last one in
 * key_ident order is taken as the latest pull. ExecutePull uses that row to compute the receipt
 * range of a new pull, passes it to GetDrawerPull, then writes the totals back as the next row,
 * which later pulls and fallback reports read again. The receipt-range reports default to the
 * latest stored pull when no end receipt is given. The date-range reports ignore stored pulls and
 * filter everything by millisecond-epoch bounds. The four report builders fill company header
 * fields from the shared session configuration and return their model in a one-element array, or
 * null in the receipt-range variants when nothing is stored and no end is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using static IxnoNo.Wrappers.ReportContainer;
namespace PrisaLor.Model
{
    /// <summary>
    /// Stateless helpers: each call creates its own DataTableDbAdapter or calls PaymentModule, so
    /// nothing is kept between calls and every report reloads the stored pull rows.
    /// </summary>
    public static class DrawerPullHelpers
    {
        /// <summary>
        /// Reads every stored pull row and maps it to a DrawerPullDisplay. ExecutePull, GetLedger
        /// and GetDrawerPull treat the last array element as the latest pull, so the ascending
        /// key_ident ordering in the query is required.
        /// </summary>
        public static async Task<DrawerPullDisplay[]> GetAllPullMarkers()
        {
            string query = $"SELECT reportNumber, StartBonNumber, EndBonNumber, enddate FROM storage.tbl_zpayment order by key_ident asc";
            var dbAdapter = new DataTableDbAdapter
                (Constants.MySqlConnection);
            // The whole result is loaded into a DataTable before mapping, so the row count is
            // fixed when the array is built.
            var table = await dbAdapter.GetDataTableFromQuery(query);
            // Columns are read by position, so the SELECT list order (number, start, end, date)
            // must match the indices. A NULL column throws in int.Parse or long.Parse, because
            // DBNull's ToString gives an empty string. PullDate uses the default current-culture
            // DateTime.ToString format, which drops milliseconds. ExecutePull parses it back with
            // DateTime.Parse under the same culture.
            return
                table.Rows.Cast<DataRow>()
                .Select(row => new DrawerPullDisplay
                {
                    DrawerPullNumber = int.Parse(row[0].ToString()),
                    EndReceiptNumber = int.Parse(row[2].ToString()),
                    StartReceiptNumber = int.Parse(row[1].ToString()),
                    PullDate = DateUtility.FromMillisecondEpoch(new DateTime(),long.Parse(row[3].ToString())).ToString()
                })
                .ToArray();
        }
        /// <summary>
        /// Lists every pull row with its user name and total. The query has no ORDER BY, so rows
        /// come in whatever order the database returns.
        /// </summary>
        public static async Task<List<ExpressPullDisplay>> GetExpressMarkers()
        {
            string query = $"SELECT reportNumber, username, totalprice, enddate FROM storage.tbl_zpayment";
            var dbAdapter = new DataTableDbAdapter
                (Constants.MySqlConnection);
            var result = await dbAdapter.GetDataTableFromQuery(query);
            var list = new List<ExpressPullDisplay>();

            foreach (DataRow row in result.Rows)
            {
                // Uses the same positional mapping as GetAllPullMarkers. TotalPrice is read with
                // float.Parse under the current culture. The user name is kept as text, so a NULL
                // name becomes an empty string instead of throwing.
                list.Add(new ExpressPullDisplay()
                {
                    ReportNumber = int.Parse(row[0].ToString()),
                    UserName = row[1].ToString(),
                    Sum = float.Parse(row[2].ToString()),
                    Date = DateUtility.FromMillisecondEpoch(new DateTime(), long.Parse(row[3].ToString())).ToString()
                });
            }
            return list;
        }
        /// <summary>
        /// Performs a new pull. It computes the receipt range since the last stored pull, builds
        /// its report through GetDrawerPull and inserts the totals as a new tbl_zpayment row. It
        /// returns null when nothing was paid since the last pull; otherwise it returns
        /// GetDrawerPull's array.
        /// </summary>
        public static async Task<DrawerPullModel[]> ExecutePull(User user)
        {
            var fromDb = await GetAllPullMarkers();
            // These defaults apply to the very first pull: the range starts at receipt 0, the
            // report number is "1" and the start date is now, as millisecond epoch.
            long startReceiptNumber = 0;
            var name = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
            var id = "1";
            
            if (fromDb.Length != 0)
            {
                // The next pull starts one past the last stored end. For example, a last row with
                // number 7 and EndBonNumber 120 gives start 121 and id "8". The start date becomes
                // the last pull's end date, converted back from its display string to epoch
                // milliseconds.
                startReceiptNumber = fromDb[fromDb.Length - 1].EndReceiptNumber + 1;
                id = (fromDb[fromDb.Length - 1].DrawerPullNumber + 1).ToString();
                name = DateUtility.ToMillisecondEpoch(DateTime.Parse(fromDb[fromDb.Length - 1].PullDate)).ToString();
            }
           // The range ends at the receipt number of the last paid order, parsed from text, so
           // everything paid up to now falls into this pull.
           var endReceiptNumber = int.Parse((await PaymentModule.GetLastPaidOrders()).ReceiptNumber);

            // If the newest paid receipt is the one the last pull already ended on, nothing is
            // new, so no report is built and no row is written.
            if (fromDb.Length != 0 && fromDb.Last().EndReceiptNumber == endReceiptNumber)
                return null;

            // With a nonzero end, GetDrawerPull reports exactly this start–end range instead of
            // the latest stored pull. Only element 0 of its one-element result feeds the insert.
            var pullResult = await GetDrawerPull(startReceiptNumber, endReceiptNumber);
            DrawerPullModel queryResult = pullResult[0];
            // Insert parameters are positional. id and name fill ReportNumber and StartDate, and
            // the values below follow the INSERT's column order, so adding or moving a column
            // means editing both lists together.
            var splittedQuery = new List<string> {id, name};
                
            // The first value fills EndDate with now, and the constant 1 fills userid. The zero
            // entries fill TotalTaxCashPayment, TotalTaxEcPayment, TotalTaxPriceStorno,
            // TotalStornoProductsCount and totalcategoriesstatictic. Money values use
            // InvariantCulture so the decimal point is always '.'. The trailing comma adds no
            // element, so 19 values plus the 2 above match the 21 placeholders.
            var values = new[]
            {
               DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
               1.ToString(),
                user.Name,
                queryResult.SumTaxed.ToString(CultureInfo.InvariantCulture),
                queryResult.SumWithoutTax.ToString(CultureInfo.InvariantCulture),
                queryResult.TaxSum.ToString(CultureInfo.InvariantCulture),
                queryResult.CashSum.ToString(CultureInfo.InvariantCulture),
                0.ToString(),
                queryResult.ElectronicCashSum.ToString(CultureInfo.InvariantCulture),
                0.ToString(),
                queryResult.CanceledSum.ToString(CultureInfo.InvariantCulture),
                0.ToString(),
                0.ToString(),
                queryResult.ReceiptsCount.ToString(),
                queryResult.ProductsCount.ToString(),
                queryResult.CashInDrawer.ToString(CultureInfo.InvariantCulture),
                0.ToString(),
                queryResult.StartReceiptNumber.ToString(),
                queryResult.EndReceiptNumber.ToString(),
               
                 };
            // After AddRange the list holds the 21 strings in placeholder order.
            splittedQuery.AddRange(values);
            // StartBonNumber and EndBonNumber come from the report, meaning the first and last
            // receipt numbers among the sold products it found. The next ExecutePull starts from
            // this EndBonNumber + 1.
            await DataTableDbAdapter.WriteCom("INSERT INTO storage.tbl_zpayment (ReportNumber, StartDate, EndDate, userid, username, TotalPrice, TotalPriceWithoutTax, TotalTax, TotalPriceCashPayment, TotalTaxCashPayment, TotalPriceEcPayment, TotalTaxEcPayment, TotalPriceStorno, TotalTaxPriceStorno, TotalStornoProductsCount, TotalInvoicesCount, TotalSoldProductsCount, CashInCashBox, totalcategoriesstatictic, StartBonNumber, EndBonNumber) VALUE(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)", splittedQuery);

            return pullResult;
            
        }

        /// <summary>
        /// Builds the ledger for a receipt range. With endReceiptNumber 0, it uses the latest
        /// stored pull's range and date and ignores startReceiptNumber. It returns null when no
        /// pull is stored and no end is given.
        /// </summary>
        public static async Task<LedgerModel[]> GetLedger(long startReceiptNumber = 0, long endReceiptNumber = 0,
            string dateExecuted = "")
        {
            var dbResult = await GetAllPullMarkers();

            if (!dbResult.Any() && endReceiptNumber == 0)
                return null;
          
            var result = new LedgerModel()
            {
             CompanyCity   = SessionDispatcher.SharedSession.CurrentConfig.CompanyCity,
              CompanyAdress = SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress,
              CompanyEmail = SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail,
              CompanyName = SessionDispatcher.SharedSession.CurrentConfig.CompanyName,
              CompanyOwner = SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner,
              CompanyPhone = SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone,
              CompanyTurnTaxId = SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId,
              CompanyZip = SessionDispatcher.SharedSession.CurrentConfig.CompanyZip
         
            };
                List<SoldProduct> listProducts;
            // End 0 selects the latest pull. Its bounds are copied into the parameters so that the
            // paid-order query further down uses the same range as the product query.
            if (endReceiptNumber == 0)
            {
                listProducts = await PaymentModule
                    .GetSoldProductsBetweenBonNumbers(dbResult[dbResult.Length - 1].StartReceiptNumber.ToString(),
                        dbResult[dbResult.Length - 1].EndReceiptNumber.ToString());

                startReceiptNumber = dbResult[dbResult.Length - 1].StartReceiptNumber;
                endReceiptNumber = dbResult[dbResult.Length - 1].EndReceiptNumber;
                result.ExecutedDate = dbResult[dbResult.Length - 1].PullDate;
            }
            else
            {
               listProducts = await PaymentModule
                   .GetSoldProductsBetweenBonNumbers(startReceiptNumber.ToString(), endReceiptNumber.ToString());

            }
            // A non-blank dateExecuted overrides the date taken from the stored pull.
            if (!string.IsNullOrWhiteSpace(dateExecuted))
                result.ExecutedDate = dateExecuted;

            // Receipt numbers and dates come from the first and last sold product returned, not
            // from the requested bounds. First and Last throw InvalidOperationException when no
            // product lies in the range.
            result.StartReceiptNumber = int.Parse(listProducts.First().ReceiptNumber);
            result.EndReceiptNumber = int.Parse(listProducts.Last().ReceiptNumber);
            result.EndDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date).ToString();
            result.StartDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date).ToString();
            // The Return* fields use the "s" sortable format (yyyy-MM-ddTHH:mm:ss), which does not
            // depend on culture, while the plain date fields use the current culture.
            result.ReturnEndDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date));
            result.ReturnStartDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date));
            // Paid orders are fetched for the resolved receipt range and drive the ledger rows and
            // every cash total below.
            var paidOrders = (await PaymentModule.GetPaidOrdersByNumbersAsync(startReceiptNumber, endReceiptNumber)).ToList();

            var ledgerRows = new List<LedgerRow>();

            foreach (var row in paidOrders)
            {
                // Orders whose detail text contains "Input//Output" and all other orders differ
                // only in the fallback comment used when the order has none.
                if (row.LevelDetailText.Contains("Input//Output"))
                {
                    ledgerRows.Add(new LedgerRow()
                    {
                        ReceiptId = int.Parse(row.ReceiptNumber),
                        Date = DateUtility.FromMillisecondEpoch(new DateTime(),row.Date).ToShortDateString(),
                        Sum = row.Summ,
                        Comment = row.Comment ?? "Ohne"
                        
                    });
                }
                else
                {
                    ledgerRows.Add(new LedgerRow()
                    {
                        ReceiptId = int.Parse(row.ReceiptNumber),
                        Date = DateUtility.FromMillisecondEpoch(new DateTime(), row.Date).ToShortDateString(),
                        Sum = row.Summ,
                        Comment = row.Comment ?? "Bar/Beleg"
                        

                    });
                }
            }

            result.Entries = ledgerRows.ToArray();
            // Products with CategoryId -20 are counted apart from sales: positive prices count as
            // inputs and negative prices as outputs. The matching sums below add Price alone, not
            // Count * Price.
            result.InputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price > 0);
            result.OutputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price < 0);
            // CashSum and ElectronicCashSum add only positive order sums, split on whether
            // PaymentMode contains "Cash". CashInDrawer below adds every cash order, negatives
            // included. For example, cash orders of 50 and -20 give CashSum 50 but CashInDrawer
            // 30.
            result.CashSum = paidOrders
                .Where(x => x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
            result.ElectronicCashSum = paidOrders
                .Where(x => !x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
            // CanceledSum adds the sums of orders flagged IsReversal, whatever their payment mode
            // or sign.
            result.CanceledSum = paidOrders.Where(x => x.IsReversal).Sum(x => x.Summ);
            result.ReceiptsCount = paidOrders.Count;
            // Pulls lists all stored pulls, highest number first, not just the one reported.
            result.Pulls = dbResult.OrderByDescending(x => x.DrawerPullNumber).ToArray();
            result.CashInDrawer = paidOrders.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);

            result.InputSum = listProducts
                .Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);

            result.OutputSum = listProducts
                .Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);

            return new[]
            {
                result
            };

        }

        /// <summary>
        /// Builds the pull report for a receipt range, resolving the range the same way as
        /// GetLedger. It adds tax, user, category, customer and per-payment tax breakdowns.
        /// ExecutePull calls it with an explicit range before the new row exists, and the report
        /// number logic below accounts for that.
        /// </summary>
        public static async Task<DrawerPullModel[]> GetDrawerPull(long startReceiptNumber = 0, long endReceiptNumber = 0, string dateExecuted = "")
        {
            var dbResult = await GetAllPullMarkers();

            if (!dbResult.Any() && endReceiptNumber == 0)
                return null;

            var pullModel = new DrawerPullModel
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

            List<SoldProduct> listProducts;

            // End 0 takes the latest stored pull's bounds and date, and copies the bounds into the
            // parameters so the paid-order query and the ReportNumber lookup use them.
            if (endReceiptNumber == 0)
            {
                listProducts = await PaymentModule
                    .GetSoldProductsBetweenBonNumbers(dbResult[dbResult.Length - 1].StartReceiptNumber.ToString(),
                        dbResult[dbResult.Length - 1].EndReceiptNumber.ToString());

                startReceiptNumber = dbResult[dbResult.Length - 1].StartReceiptNumber;
                endReceiptNumber = dbResult[dbResult.Length - 1].EndReceiptNumber;
                pullModel.ExecutedDate = dbResult[dbResult.Length - 1].PullDate;
            }
            else
            {
                listProducts = await PaymentModule
                    .GetSoldProductsBetweenBonNumbers(startReceiptNumber.ToString(), endReceiptNumber.ToString());

            }
                // A non-blank dateExecuted overrides the stored pull's date.
                if (!string.IsNullOrWhiteSpace(dateExecuted))
                    pullModel.ExecutedDate = dateExecuted;

                // The bounds and dates come from the first and last product found. This throws if
                // the range holds no sold product.
                pullModel.StartReceiptNumber = int.Parse(listProducts.First().ReceiptNumber);
                pullModel.EndReceiptNumber = int.Parse(listProducts.Last().ReceiptNumber);
                pullModel.EndDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date).ToString();
                pullModel.StartDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date).ToString();
                pullModel.ReturnEndDate = string.Format("{0:s}",  DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date));
                pullModel.ReturnStartDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date));
                // Groups non -20 products by tax rate and derives net and tax from gross. Net is
                // round(gross / (rate + 100) * 100, 2) and tax is gross minus net. So gross 119 at
                // rate 19 gives net 100 and tax 19, and gross 10.70 at rate 7 gives net 10 and tax
                // 0.70. Math.Round applies its default to-even rule at midpoints.
                var drawerTaxes = listProducts.Where(y => y.CategoryId != -20)
                .GroupBy(item => new { x = item.Tax })
                .Select(relation => new { product = relation.Key.x, summ = relation.Sum(x => x.Price * x.Count) })
                .Select(product => new { product, taxMultiplier = product.product + 100 })
                .Select(a => new DrawerTaxReportRow
                {
                    WithTaxSum = a.product.summ,
                    TaxValue = a.product.product,
                    TaxTotal = a.product.summ - Math.Round(a.product.summ / a.taxMultiplier * 100, 2),
                    WithoutTax = Math.Round(a.product.summ / a.taxMultiplier * 100, 2)
                })
                .ToList();
                // Tax rows are ordered by rate, lowest first.
                pullModel.Entries = (drawerTaxes).OrderBy(x => x.TaxValue).ToArray();

                // User and category totals add Count * Price over all products, including the -20
                // rows left out of the tax table. Both lists are sorted by name in descending
                // order.
                var drawerUsers = listProducts
                    .GroupBy(item => new { x = item.UserName })
                    .Select(relation => new { product = relation.Key.x, summ = relation.Sum(a => a.Count * a.Price) })
                    .Select(product => new UserReportRow
                    {
                        UserSum = product.summ,
                        UserName = product.product
                    })
                    .ToList();

                pullModel.UserEntries = drawerUsers.OrderByDescending(x => x.UserName).ToArray();

                var products = listProducts
                    .GroupBy(item => new { x = item.CategoryName })
                    .Select(relation => new { product = relation.Key.x, summ = relation.Sum(a => a.Count * a.Price) })
                    .Select(product => new CategoryReportRow
                    {
                        CategorySum = product.summ,
                        CategoryName = product.product
                    })
                    .ToList();

                pullModel.CategoryEntries = products.OrderByDescending(x => x.CategoryName).ToArray();

                // Repeats the tax grouping above, so SumTaxed, SumWithoutTax and TaxSum equal the
                // totals of the Entries rows.
                var withTaxDrawerTaxes = listProducts.Where(y => y.CategoryId != -20)
                        .GroupBy(item => new { x = item.Tax })
                        .Select(relation => new { product = relation.Key.x, summ = relation.Sum(x => x.Price * x.Count) })
                        .Select(product => new { product, taxMultiplier = product.product + 100 })
                        .Select(t => new DrawerTaxReportRow
                        {
                            WithTaxSum = t.product.summ,
                            TaxValue = t.product.product,
                            TaxTotal = t.product.summ - Math.Round(t.product.summ / t.taxMultiplier * 100, 2),
                            WithoutTax = Math.Round(t.product.summ / t.taxMultiplier * 100, 2)
                        })
                        .ToList();
                pullModel.SumTaxed = withTaxDrawerTaxes.Sum(x => x.WithTaxSum);
                pullModel.SumWithoutTax = withTaxDrawerTaxes.Sum(x => x.WithoutTax);
                pullModel.TaxSum = withTaxDrawerTaxes.Sum(x => x.TaxTotal);
                // ProductsCount counts sold product lines, not the sum of their Count values.
                pullModel.ProductsCount = listProducts.Count;

                // The -20 rows are counted and summed by price sign, as in GetLedger.
                pullModel.InputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price > 0);
                pullModel.OutputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price < 0);
              
                pullModel.InputSum = listProducts
                    .Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);

                pullModel.OutputSum = listProducts
                    .Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);

                var paidOrders = (await PaymentModule.GetPaidOrdersByNumbersAsync(startReceiptNumber, endReceiptNumber)).ToList();

                // Customer sales are paid orders that carry a non-blank CustomerNumber.
                pullModel.CustomerSalesCount = paidOrders.Count(x => !string.IsNullOrWhiteSpace(x.CustomerNumber));
                pullModel.CustomerSalesSum = paidOrders.Where(x => !string.IsNullOrWhiteSpace(x.CustomerNumber)).Sum(x => x.Summ);
                // endReceiptNumber was replaced above when it was 0, so the lookup normally takes
                // the first stored pull ending at this receipt. When none matches, as for a new
                // pull in ExecutePull that is not inserted yet, First throws. The catch then
                // numbers the report one past the last stored pull, or 1 when none is stored.
                try
                {
                    pullModel.ReportNumber = endReceiptNumber == 0
                        ? dbResult.Last().DrawerPullNumber
                        : dbResult.First(x => x.EndReceiptNumber == endReceiptNumber).DrawerPullNumber;
                }catch(Exception)
                {
                    pullModel.ReportNumber = dbResult.Any() ? dbResult.Last().DrawerPullNumber + 1 : 1;
                }
                // Tax inside cash payments: for each order whose PaymentMode equals
                // PaidOrders.PaymentModeCasch and whose detail text is not exactly
                // "Input//Output", add gross minus gross / (rate + 100) * 100 over the order's
                // products, unrounded. For example, 2 × 5.95 at rate 19 gives 11.90 - 10.00 =
                // 1.90. This uses equality with the constant, while CashSum below matches the
                // substring "Cash".
                foreach (var cashOrder in paidOrders.Where(y => y.PaymentMode.Equals(PaidOrders.PaymentModeCasch) && (!y.LevelDetailText.Equals("Input//Output"))))
                    pullModel.CashTax += listProducts.Where(y => y.PaymentOrderNumber.Equals(cashOrder.PaymentOrdersNumber))
                        .Sum(b => b.Count * b.Price - (b.Count * b.Price) / (b.Tax + 100) * 100);

                // EcTax applies the same per-order rule to orders whose PaymentMode equals
                // PaidOrders.PaymentModeEcCard. Orders in any other mode add to neither tax.
                foreach (var ecOrder in paidOrders.Where(y => y.PaymentMode.Equals(PaidOrders.PaymentModeEcCard) && (!y.LevelDetailText.Equals("Input//Output"))))
                    pullModel.EcTax += listProducts.Where(y => y.PaymentOrderNumber.Equals(ecOrder.PaymentOrdersNumber))
                        .Sum(b => b.Count * b.Price - (b.Count * b.Price) / (b.Tax + 100 ) * 100);

                // The split and CashInDrawer follow GetLedger: only positive sums count toward
                // CashSum and ElectronicCashSum, while CashInDrawer nets every cash order.
                pullModel.CashSum = paidOrders.Where(x => x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);

                pullModel.ElectronicCashSum = paidOrders
                    .Where(x => !x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);

                pullModel.CanceledSum = paidOrders.Where(x => x.IsReversal).Sum(x => x.Summ);
                pullModel.ReceiptsCount = paidOrders.Count;
                pullModel.Pulls = dbResult.OrderByDescending(x => x.DrawerPullNumber).ToArray();
                pullModel.CashInDrawer = paidOrders.Where(x => x.PaymentMode.Contains("Cash")).Sum(x=>x.Summ);


            return new[]
            {
                    pullModel
                };
        }

        /// <summary>
        /// Builds a ledger from sold products and paid orders between two millisecond-epoch times,
        /// both bounds inclusive, without using stored pulls. startDate 0 includes everything up to
        /// endDate.
        /// </summary>
        public static async Task<LedgerModel[]> GetLedgerByDates(long startDate = 0, long endDate = 0)
        {
            var result = new LedgerModel()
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

      
                // An endDate of 0 means up to now.
                if (endDate == 0)
                {
                    endDate = DateUtility.ToMillisecondEpoch(DateTime.Now);
                }

                // ExecutedDate is the time of this call, not the time of any pull.
                result.ExecutedDate = DateTime.Now.ToString();

                // All sold products are loaded and then filtered in memory. Sorting by Date makes
                // First and Last the earliest and latest sale in the window.
                var listProducts =(await PaymentModule
                    .GetAllSoldProducts()).Where(x => x.Date >= startDate && x.Date <= endDate).OrderBy(x => x.Date).ToList();

                // With no sales in the window, the receipt and date fields are not set, and the
                // product-based counts and sums below come out as zero.
                if (listProducts.Count > 0)
                {
                    result.StartReceiptNumber = int.Parse(listProducts.First().ReceiptNumber);
                    result.EndReceiptNumber = int.Parse(listProducts.Last().ReceiptNumber);
                    result.EndDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date).ToString();
                    result.StartDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date).ToString();
                    result.ReturnEndDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date));
                    result.ReturnStartDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date));
                }


                // Paid orders are selected by the same date window, independently of the product
                // list.
                var paidOrders = (await PaymentModule.GetAllPaidOrdersFromDates(startDate, endDate)).ToList();
                // Only orders whose PaymentMode contains "Cash" become ledger rows. The totals
                // below still use every paid order in the window.
                var paidOrdersArray = paidOrders.Where(x => x.PaymentMode.Contains("Cash")).ToArray();

            var ledgerRows = new List<LedgerRow>();

            foreach (var row in paidOrdersArray)
            {
                // An "Input//Output" order adds two rows: its amount, then a row holding only the
                // order's comment in the Date field, so the comment prints on its own line. Other
                // orders get no comment.
                if (row.LevelDetailText.Contains("Input//Output"))
                {
                    ledgerRows.Add(new LedgerRow()
                    {
                        ReceiptId = int.Parse(row.ReceiptNumber),
                        Date = DateUtility.FromMillisecondEpoch(new DateTime(), row.Date).ToShortDateString(),
                        Sum = row.Summ,

                    });
                    ledgerRows.Add(new LedgerRow()
                    {
                       Date = row.Comment
                    });

                }
                else
                {
                    ledgerRows.Add(new LedgerRow()
                    {
                        ReceiptId = int.Parse(row.ReceiptNumber),
                        Date = DateUtility.FromMillisecondEpoch(new DateTime(), row.Date).ToShortDateString(),
                        Sum = row.Summ,

                    });

                }
              
            }
         
            // Entries keep the order returned by GetAllPaidOrdersFromDates, since nothing here
            // sorts them.
            result.Entries = ledgerRows.ToArray();
                

                // The -20 counts and sums, the positive-only cash/electronic split and
                // CashInDrawer follow GetLedger. Pulls is not set here.
                result.InputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price > 0);
                result.OutputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price < 0);
                result.CashSum = paidOrders
                    .Where(x => x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
                result.ElectronicCashSum = paidOrders
                    .Where(x => !x.PaymentMode.Contains("Cash") && x.Summ > 0).Sum(x => x.Summ);
                result.CanceledSum = paidOrders.Where(x => x.IsReversal).Sum(x => x.Summ);
                result.ReceiptsCount = paidOrders.Count;
                result.CashInDrawer = paidOrders.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
                result.InputSum = listProducts
                    .Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);

                result.OutputSum = listProducts
                    .Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);
            

            return new[]
            {
                result
            };
            
        }

      
        /// <summary>
        /// Builds the pull report for a date window the same way GetDrawerPull builds it for a
        /// receipt range, but without stored pulls. ReportNumber, Pulls, CashTax, EcTax and the
        /// customer-sale fields are not set here.
        /// </summary>
        public static async Task<DrawerPullModel[]> GetDrawerPullByDates(long startDate = 0, long endDate = 0)
        {
            var pullModel = new DrawerPullModel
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

            // An endDate of 0 means up to now.
            if (endDate == 0)
            {
                endDate = DateUtility.ToMillisecondEpoch(DateTime.Now);
            }

            // ExecutedDate is the time of this call.
            pullModel.ExecutedDate = DateTime.Now.ToString();

            var listProducts = (await PaymentModule
                .GetAllSoldProducts()).Where(x => x.Date >= startDate && x.Date <= endDate).OrderBy(x => x.Date).ToList();

            // With no sales in the window, the bounds stay unset, and the tables and product-based
            // totals below are empty or zero.
            if (listProducts.Count > 0)
            {
                pullModel.StartReceiptNumber = int.Parse(listProducts.First().ReceiptNumber);
                pullModel.EndReceiptNumber = int.Parse(listProducts.Last().ReceiptNumber);
                pullModel.EndDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date).ToString();
                pullModel.StartDate = DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date).ToString();
                pullModel.ReturnEndDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.Last().Date));
                pullModel.ReturnStartDate = string.Format("{0:s}", DateUtility.FromMillisecondEpoch(new DateTime(), listProducts.First().Date));
            }
            // Tax rows are computed as in GetDrawerPull: gross 119 at rate 19 gives net 100 and
            // tax 19.
            var drawerTaxes = listProducts.Where(y => y.CategoryId != -20)
                .GroupBy(item => new { x = item.Tax })
                .Select(relation => new { product = relation.Key.x, summ = relation.Sum(x => x.Price * x.Count) })
                .Select(product => new { product, taxMultiplier = product.product + 100 })
                .Select(a => new DrawerTaxReportRow
                {
                    WithTaxSum = a.product.summ,
                    TaxValue = a.product.product,
                    TaxTotal = a.product.summ - Math.Round(a.product.summ / a.taxMultiplier * 100, 2),
                    WithoutTax = Math.Round(a.product.summ / a.taxMultiplier * 100, 2)
                })
                .ToList();
            pullModel.Entries = (drawerTaxes).OrderBy(x => x.TaxValue).ToArray();

            var drawerUsers = listProducts
                .GroupBy(item => new { x = item.UserName })
                .Select(relation => new { product = relation.Key.x, summ = relation.Sum(a => a.Count * a.Price) })
                .Select(product => new UserReportRow
                {
                    UserSum = product.summ,
                    UserName = product.product
                })
                .ToList();

            // Users and categories are sorted by name in descending order, as in GetDrawerPull.
            pullModel.UserEntries = drawerUsers.OrderByDescending(x => x.UserName).ToArray();

            var products = listProducts
                .GroupBy(item => new { x = item.CategoryName })
                .Select(relation => new { product = relation.Key.x, summ = relation.Sum(a => a.Count * a.Price) })
                .Select(product => new CategoryReportRow
                {
                    CategorySum = product.summ,
                    CategoryName = product.product
                })
                .ToList();

            pullModel.CategoryEntries = products.OrderByDescending(x => x.CategoryName).ToArray();

            // Totals are summed directly from the Entries rows.
            pullModel.SumTaxed = pullModel.Entries.Sum(x => x.WithTaxSum);
            pullModel.SumWithoutTax = pullModel.Entries.Sum(x => x.WithoutTax);
            pullModel.TaxSum = pullModel.Entries.Sum(x => x.TaxTotal);
            pullModel.ProductsCount = listProducts.Count;

            pullModel.InputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price > 0);
            pullModel.OutputCount = listProducts.Count(x => x.CategoryId == -20 && x.Price < 0);
            
            pullModel.InputSum = listProducts
                .Where(x => x.CategoryId == -20 && x.Price > 0).Sum(x => x.Price);

            pullModel.OutputSum = listProducts
                .Where(x => x.CategoryId == -20 && x.Price < 0).Sum(x => x.Price);

            var paidOrders = (await PaymentModule.GetAllPaidOrdersFromDates(startDate, endDate)).ToList();

            // Unlike the receipt-range reports, CashSum and ElectronicCashSum include negative
            // order sums here, so CashSum always equals CashInDrawer below. For example, cash
            // orders of 50 and -20 give 30 for both.
            pullModel.CashSum = paidOrders
                .Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            pullModel.ElectronicCashSum = paidOrders
                .Where(x => !x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);
            pullModel.CanceledSum = paidOrders.Where(x => x.IsReversal).Sum(x => x.Summ);
            // ReceiptsCount counts every paid order in the window, reversals included.
            pullModel.ReceiptsCount = paidOrders.Count;
            

            pullModel.CashInDrawer = paidOrders.Where(x => x.PaymentMode.Contains("Cash")).Sum(x => x.Summ);

            return new[]
            {
                pullModel
            };
        }
    }
}
