/*
 * Static helpers connect the cash register's sales data to a MySQL store, and they turn the data
 * into CSV or XML text. Each database method creates a new PaidOrderDbAdapter,
 * SoldProductsDbAdapter or DrawerPullDbAdapter on the shared Constants.MySqlConnection and awaits
 * one call on it. A sale is written by inserting the PaidOrders header first and then its
 * SoldProduct rows. Flag setters change the in-memory object first and then write it back through
 * the update methods. The remaining helpers filter, merge, total or convert lists in memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class PaymentModule
    {
        /// <summary>
        /// Each non-null product becomes one ToCsv line followed by Constants.LineEnd, so the last
        /// line is terminated too; a null list gives an empty string and null entries are skipped.
        /// </summary>
        public static string GetCsvFromSoldProductsList(List<SoldProduct> soldProductList)
        {
            var resultString = "";
            if (soldProductList == null)
            {
                return resultString;
            }

            foreach (var item in soldProductList)
            {
                if (item != null)
                {
                    resultString += item.ToCsv() + Constants.LineEnd;
                }
            }

            return resultString;
        }

        /// <summary>
        /// Builds a 12-digit timestamp "yyMMddHHmmss", appends the user id, and then drops the
        /// first five characters (year, month and the first day digit). Example: at day digit 5,
        /// 14:30:45 for user 7, the digits "5"+"143045"+"7" parse to 51430457. The number grows by
        /// one digit for each digit of the user id.
        /// </summary>
        public static int GetNextPaymentOrdersNumber(int userId)
        {
            return
                ParserUtility.GetIntFromString(
                    (DateTime.Now.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + userId.ToString(CultureInfo.InvariantCulture)).Substring(5));
        }

        /// <summary>
        /// Works the same way as the sold-product CSV builder: one ToCsv line plus
        /// Constants.LineEnd for each non-null order, and an empty string for a null list.
        /// </summary>
        public static string GetCsvFromPaidOrdersList(List<PaidOrders> paidOrdersList)
        {
            var resultString = "";
            if (paidOrdersList == null)
            {
                return resultString;
            }

            foreach (var item in paidOrdersList)
            {
                if (item != null)
                {
                    resultString += item.ToCsv() + Constants.LineEnd;
                }
            }

            return resultString;
        }

        public static async Task<List<PaidOrders>> GetAllPaidOrders()
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetAllPaidOrders();
        }

        /// <summary>
        /// Hands skip and count unchanged to the adapter, so paging is done by the adapter's query.
        /// </summary>
        public static async Task<List<PaidOrders>> Take(long skip, int count)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).Take(skip, count);
        }

        public static async Task<IEnumerable<PaidOrders>> GetPaidOrdersByNumbersAsync(long startNumber, long endNumber)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetAllPaidOrdersByNumbersAsync(startNumber, endNumber);
        }

        public static async Task<List<PaidOrders>> GetAllPaidOrdersFromDate(long startTime)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetAllPaidOrdersFomDate(startTime);
        }

        public static async Task<List<PaidOrders>> GetAllPaidOrdersFromDates(long startDate, long endDate)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetAllPaidOrdersBetweenDates(startDate, endDate);
        }

        public static async Task<List<PaidOrders>> GetAllPaidOrdersToDate(long endDate)
        {
            return
                await new PaidOrderDbAdapter(Constants.MySqlConnection).GetAllPaidOrdersToDates(endDate);
        }

        /// <summary>
        ///     Erstellt den neuen Kassenvorgang mit den beiden Listen.
        /// </summary>
        public static async Task<bool> CreateNewPaidOrders(PaidOrders paidOrders, List<SoldProduct> soldProductList)
        {
            // Both arguments are required; nothing is written when either one is null.
            if (paidOrders == null || soldProductList == null)
            {
                return false;
            }

            // The order header is inserted first, and a result of 0 stops the sale before any
            // products are written. Products are therefore never stored without a header row that
            // the insert reported.
            if (await InsertPaidOrdersItem(paidOrders) == 0)
            {
                return false;
            }

            // The per-product insert results are not checked, so true only means that the header
            // insert returned nonzero.
            foreach (var item in soldProductList)
            {
                if (item != null)
                {
                    await InsertSoldProductItem(item);
                }
            }

            return true;
        }

        /// <summary>
        /// A null order returns 0 without touching the database, which matches the 0 that
        /// CreateNewPaidOrders treats as failure.
        /// </summary>
        public static async Task<long> InsertPaidOrdersItem(PaidOrders paidOrders)
        {
            if (paidOrders == null)
            {
                return 0;
            }

            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).InsertPaidOrders(paidOrders);
        }

        /// <summary>
        /// As with orders, a null product gives 0 and no database call.
        /// </summary>
        public static async Task<long> InsertSoldProductItem(SoldProduct soldProduct)
        {
            if (soldProduct == null)
            {
                return 0;
            }

            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).InsertAsyncSoldProduct(soldProduct);
        }

        /// <summary>
        /// The long result is used by the flag setters, which read any value above 0 as success.
        /// </summary>
        public static async Task<long> UpdatePaidOrdersItem(PaidOrders paidOrders)
        {
            if (paidOrders == null)
            {
                return 0;
            }

            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).UpdatePaidOrders(paidOrders);
        }

        /// <summary>
        /// Appends each non-null order's ToXml output directly with no separator or enclosing
        /// element, so the caller receives concatenated fragments.
        /// </summary>
        public static string MakeXmLstringFromPaidOrders(List<PaidOrders> paidOrdersList)
        {
            var xMlstring = "";
            if (paidOrdersList == null)
            {
                return xMlstring;
            }

            foreach (var item in paidOrdersList)
            {
                if (item != null)
                {
                    xMlstring += item.ToXml();
                }
            }

            return xMlstring;
        }

        /// <summary>
        /// Returns 0 for a null product; SetSoldProductServerReadSuccessfulFlagInDb compares the
        /// result against 0.
        /// </summary>
        public static async Task<long> UpdateSoldProductItem(SoldProduct soldProduct)
        {
            if (soldProduct == null)
            {
                return 0;
            }

            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).UpdateAsyncSoldProduct(soldProduct);
        }

        public static async Task<List<SoldProduct>> GetAllSoldProducts()
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetAllSoldProducts();
        }

        public static async Task<List<SoldProduct>> GetAllNotProcessedSoldProducts()
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetAllNotProcessedSoldProducts();
        }

        /// <summary>
        /// Passes the limit to the adapter's TakeNotProcessedSoldProducts.
        /// </summary>
        public static async Task<List<SoldProduct>> TakeProcessedSoldProducts(int limit)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).TakeNotProcessedSoldProducts(limit);
        }

        public static async Task<List<SoldProduct>> GetSoldProductsByCategoryId(int categoryId)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetSalesProductsByCategoryId(categoryId);
        }

        public static async Task<List<SoldProduct>> GetAllSoldProductsFromDate(long startDate)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetAllSoldProductsFromDate(startDate);
        }

        public static async Task<List<SoldProduct>> GetAllSoldProductsFromDates(long startDate, long endDate)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetAllSoldProductsFromDates(startDate, endDate);
        }

        public static async Task<List<SoldProduct>> GetSoldProductsByPaymentOrderNumber(string payOrderNumber)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetSoldProductsByPaymentOrderNumber(payOrderNumber);
        }

        public static async Task<SoldProduct> GetSoldProductById(int id)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetSoldProductById(id);
        }

        public static async Task<List<SoldProduct>> GetSoldProductsByBonNumber(string bonNumber)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetSoldProductsByBonNumber(bonNumber);
        }

        /// <summary>
        /// Both receipt numbers must parse as int, otherwise int.Parse throws before the query
        /// runs.
        /// </summary>
        public static async Task<List<SoldProduct>> GetSoldProductsBetweenBonNumbers(string startBonNumber,
            string endBonNumber)
        {
            // Reversed bounds are swapped, so "120" to "100" is queried as "100" to "120". The
            // original strings are passed on, not the parsed values.
            if (int.Parse(startBonNumber) > int.Parse(endBonNumber))
            {
                var tmp = startBonNumber;
                startBonNumber = endBonNumber;
                endBonNumber = tmp;
            }
            return
                       await
                           new SoldProductsDbAdapter(Constants.MySqlConnection).GetSoldProductsBetweenBonNumber(startBonNumber,
                               endBonNumber);
        }

        public static async Task<List<SoldProduct>> GetSoldProductsByPayOrderNumber(int payOrderNumber)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetSoldProductsByPayOrderNumber(payOrderNumber);
        }

        /// <summary>
        /// Each non-null product is updated one at a time and in order. Per-item results are
        /// ignored, so true only means that the list was not null.
        /// </summary>
        public static async Task<bool> SetSoldProductsServerReadSuccessfulFlags(List<SoldProduct> soldProductsList,
            bool serverReadSuccessfulFlag)
        {
            if (soldProductsList == null)
            {
                return false;
            }

            foreach (var item in soldProductsList)
            {
                if (item != null)
                {
                    await SetSoldProductServerReadSuccessfulFlagInDb(item, serverReadSuccessfulFlag);
                }
            }

            return true;
        }

        /// <summary>
        /// The flag is set on the passed object before the update, so the caller's instance keeps
        /// the new value even if the update returns 0.
        /// </summary>
        public static async Task<bool> SetSoldProductServerReadSuccessfulFlagInDb(SoldProduct soldProduct,
            bool serverReadSuccessfulFlag)
        {
            if (soldProduct == null)
            {
                return false;
            }
            soldProduct.ServerReadSuccessful = serverReadSuccessfulFlag;
            return await UpdateSoldProductItem(soldProduct) > 0;
        }

        /// <summary>
        /// Sets every row with IsProcessed = 0 to processed in a single statement. The "?"
        /// placeholders receive "1" and the current time as millisecond epoch text.
        /// </summary>
        public static async Task<bool> SetAllSoldProductProcessedNow()
        {
            try
            {
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).ExecuteRawAsync(
                        "UPDATE storage.tbl_paymentproducts SET IsProcessed = ?, ProcessedTime = ? WHERE IsProcessed = 0",
                        new[] { "1", DateUtility.ToMillisecondEpoch(DateTime.Now).ToString() });
            }
            catch (Exception)
            {
                // Any exception from the statement is swallowed and reported only as false.
                return false;
            }
            return true;
        }

        public static async Task<List<SoldProduct>> GetAllNotReceivedSoldProducts()
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetAllNotReceivedSoldProducts();
        }

        /// <summary>
        /// Adds Price times Count for each non-null item in float arithmetic. Example: 2.5×3 plus
        /// 1.0×2 gives 9.5. A null or empty list gives 0.
        /// </summary>
        public static float GetTotalSumFromSoldProductsList(List<SoldProduct> soldProductsList)
        {
            float totalSum = 0;
            if (soldProductsList == null || soldProductsList.Count == 0)
            {
                return 0;
            }

            foreach (var item in soldProductsList)
            {
                if (item != null)
                {
                    totalSum += item.Price*item.Count;
                }
            }

            return totalSum;
        }

        public static async Task<PaidOrders> GetLastPaidOrders()
        {
            return await new PaidOrderDbAdapter(Constants.MySqlConnection).GetLastPaidOrders();
        }

        public static async Task<PaidOrders> GetPaidOrdersByBonNumber(string bonNumber)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetPaidOrdersByBonNumber(bonNumber);
        }

        public static async Task<PaidOrders> GetPaidOrderByPaymentOrdersNumber(string paymentOrdersNumber)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetPaidOrdersByPaymentOrdersNumber(paymentOrdersNumber);
        }

        /// <summary>
        /// The flag is assigned here and again inside SetPaidOrdersServerReadSuccessfulFlagInDb;
        /// only a null list returns false.
        /// </summary>
        public static async Task<bool> SetPaidOrdersServerReadSuccessfulFlags(List<PaidOrders> paidOrdersList,
            bool serverReadSuccessfulFlag)
        {
            if (paidOrdersList == null)
            {
                return false;
            }

            foreach (var item in paidOrdersList)
            {
                if (item != null)
                {
                    item.ServerReadSuccessful = serverReadSuccessfulFlag;
                    await SetPaidOrdersServerReadSuccessfulFlagInDb(item, serverReadSuccessfulFlag);
                }
            }

            return true;
        }

        /// <summary>
        /// The object is updated in place before the write, and success means UpdatePaidOrdersItem
        /// returned a value above 0.
        /// </summary>
        public static async Task<bool> SetPaidOrdersServerReadSuccessfulFlagInDb(PaidOrders paidOrders,
            bool serverReadSuccessfulFlag)
        {
            if (paidOrders == null)
            {
                return false;
            }
            paidOrders.ServerReadSuccessful = serverReadSuccessfulFlag;
            return await UpdatePaidOrdersItem(paidOrders) > 0;
        }

        public static async Task<List<PaidOrders>> GetPaidOrdersByPaymentOrderNumber(string paymentOrderNumber)
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetPaidOrdersListByPaymentOrderNumber(paymentOrderNumber);
        }

        /// <summary>
        /// Totals are accumulated in float, matching GetTotalSumFromSoldProductsList.
        /// </summary>
        public static async Task<bool> IsReturnEligiblePaidOrdersByPayOrderNumber(string paymentOrderNumber)
        {
            float totalSum = 0;
            var paidOrdersList = await GetPaidOrdersByPaymentOrderNumber(paymentOrderNumber);
            // Only a payment order number that matches exactly one paid order can qualify; zero or
            // several matches return false.
            if (paidOrdersList.Count == 0 || paidOrdersList.Count > 1)
            {
                return false;
            }

            foreach (var item in paidOrdersList)
            {
                // An order already marked as a reversal is never eligible.
                if (item.IsReversal)
                {
                    return false;
                }
            }

            // Products are looked up by the order's ReceiptNumber, used as the receipt number.
            var soldProductsList =
                await
                    GetSoldProductsByBonNumber(paidOrdersList[0].ReceiptNumber);

            foreach (var product in soldProductsList)
            {
                if (product != null)
                {
                    // Only Price is summed and Count is ignored. Prices 3.0 and -1.0 give 2.0,
                    // which is eligible; a total below zero is not.
                    totalSum += product.Price;
                }
            }
            return totalSum >= 0 ? true : false;
        }

        public static async Task<bool> DeleteAllSoldProducts()
        {
            // True when the adapter reports more than 0 deleted rows, so an empty table gives
            // false.
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).DeleteAsyncAllSoldProducts() > 0;
        }

        public static async Task<bool> DeleteAllPaidOrders()
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).DeleteAllPaidOrders() > 0;
        }

        /// <summary>
        /// Returns the row count of the drawer-pull table.
        /// </summary>
        public static async Task<int> GetZPartPaymentsCount()
        {
            return
                await
                    new DrawerPullDbAdapter(Constants.MySqlConnection).GetRowCount();
        }

        public static async Task<int> GetPaidOrdersCount()
        {
            return
                await
                    new PaidOrderDbAdapter(Constants.MySqlConnection).GetRowCount();
        }

        public static async Task<int> GetSoldProductsCount()
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).GetRowCount();
        }

        /// <summary>
        /// Merges entries that SoldProduct.Equals treats as equal into the first occurrence by
        /// adding their Count values. Example: [A(2), B(1), A'(3)] with A equal to A' becomes
        /// [A(5), B(1)].
        /// </summary>
        public static List<SoldProduct> PackSoldProductItems(List<SoldProduct> soldProductsList)
        {
            var returnList = new List<SoldProduct>();
            if (soldProductsList == null)
            {
                return returnList;
            }

            // The input list is changed in place: merged duplicates are removed from it and the
            // first item's Count is overwritten.
            for (var i = 0; i < soldProductsList.Count; i++)
            {
                var product1 = soldProductsList[i];
                if (product1 != null)
                {
                    for (var j = i + 1; j < soldProductsList.Count; j++)
                    {
                        var product2 = soldProductsList[j];
                        if (product2 != null)
                        {
                            if (product1.Equals(product2))
                            {
                                var productsCount = product1.Count + product2.Count;
                                product1.Count = productsCount;
                                // Removing at j moves the next item into slot j, so j-- makes the
                                // loop check that slot again.
                                soldProductsList.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                    // Null entries are never added, so the result contains no nulls.
                    returnList.Add(product1);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Reduces stock for every non-null product by its Count through ProductsModule, one
        /// awaited call per product.
        /// </summary>
        public static async Task<bool> DecrementSoldProductsConsisted(List<SoldProduct> soldProductsList)
        {
            if (soldProductsList == null)
            {
                return false;
            }

            foreach (var product in soldProductsList)
            {
                if (product != null)
                {
                    // Products whose Plu equals Constants.OtherProductsPluValue have no stock
                    // entry to decrement and are skipped; a null Plu would throw here.
                    if (!product.Plu.Equals(Constants.OtherProductsPluValue))
                    {
                        var productCount = product.Count;
                        await ProductsModule.DecrementProductConsistedById(product.ProductId, productCount);
                    }
                }
            }
            // False is returned on every path, including after all decrements have run.
            return false;
        }

        /// <summary>
        /// Keeps items whose UserId equals the user's Id. For a null item, item?.UserId is null and
        /// never equal, so nulls are dropped.
        /// </summary>
        public static List<SoldProduct> GetOnlyUsersSoldProductsList(List<SoldProduct> soldProductsList, User user)
        {
            var returnList = new List<SoldProduct>();
            if (user == null || soldProductsList == null)
            {
                return returnList;
            }

            foreach (var item in soldProductsList)
            {
                if (item?.UserId == user.Id)
                {
                    returnList.Add(item);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Paid orders are matched on PersonnelId rather than UserId; null entries are dropped in
        /// the same way.
        /// </summary>
        public static List<PaidOrders> GetOnlyUsersPaidOrdersList(List<PaidOrders> paidOrdersList, User user)
        {
            var returnList = new List<PaidOrders>();
            if (user == null || paidOrdersList == null)
            {
                return returnList;
            }

            foreach (var item in paidOrdersList)
            {
                if (item?.PersonnelId == user.Id)
                {
                    returnList.Add(item);
                }
            }

            return returnList;
        }

        /// <summary>
        /// toDelete must not be null, because its Id is read to build the "id = ?" parameter; true
        /// means at least one row was removed.
        /// </summary>
        public static async Task<bool> DeleteSoldProduct(SoldProduct toDelete)
        {
            return
                await
                    new SoldProductsDbAdapter(Constants.MySqlConnection).DeleteAsync("storage.tbl_paymentproducts",
                        "id = ?", new[] { toDelete.Id.ToString() }) > 0;
        }

        /// <summary>
        /// Copies a CompositeOrderItem into a new SoldProduct stamped with the active user.
        /// activeSession.ActiveUser must not be null. Additions are joined with a trailing ";"
        /// after each entry, so ["Cheese", "Bacon"] becomes "Cheese;Bacon;". DateTime.Now is read
        /// twice, so Date and PaymentOrderNumber can differ by a millisecond.
        /// </summary>
        public static SoldProduct ToSoldProduct(CompositeOrderItem item, string catName, ActiveSessionModel activeSession)
        {
            return new SoldProduct
                   {
                       Additions = string.Concat(item.ProductAdditionsList.Select(addition => addition + ";")),
                       CategoryId = item.CategoryId,
                       CategoryName = catName,
                       Count = item.ProductCount,
                       Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                       Discount = item.ProductDiscount,
                       Mode = item.CategoryMode,
                       Name = item.ProductName,
                       PaymentOrderNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                       Plu = item.Plu,
                       Price = item.ProductPrice,
                       AdditionsPrice = item.ProductAdditionsPrice,
                       ProductId = item.ProductId,
                       SupplementName = item.ProductSupplementName,
                       Tax = item.ProductTax,
                       StaticTax = item.StaticTax,
                       UserId = activeSession.ActiveUser.Id,
                       UserName = activeSession.ActiveUser.Name,
                       IsProcessed = item.IsProcessed
                   };
        }
    }
}
