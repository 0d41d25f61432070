/*
 * Provides static helpers for composite order items: a field check, database reads and writes
 * through CompositeOrderItemsDbAdapter, status and flag setters, filters, totals, and CSV, XML and
 * text output. Each database call builds a new adapter on Constants.MySqlConnection, and the class
 * keeps no fields of its own. The flag and status setters first change the object the caller
 * passed in and then write the whole item with UpdateCompositeOrderItem. Because of that order,
 * the caller's copy keeps the new value even when the write reports nothing or throws. The table,
 * level and total queries all build on GetAllCompositeOrderItemsByTableId.
 */
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public class CompositeOrderItemModule
    {
        /// <summary>
        /// Stops at the first failing rule and returns false. A text field fails when it is null or
        /// only whitespace, because it is trimmed before being compared to "". Each numeric field
        /// must be at least 1.
        /// </summary>
        public static bool CheckCompositeOrderItem(CompositeOrderItem item)
        {
            // The null-conditional makes a null item fail here instead of throwing.
            if (item?.OrderIdName == null || item.OrderIdName.Trim().Equals(""))
            {
                return false;
            }

            if (item.ProductId <= 0)
            {
                return false;
            }

            if (item.CategoryId <= 0)
            {
                return false;
            }

            if (item.ProductCount <= 0)
            {
                return false;
            }

            if (item.Plu == null || item.Plu.Trim().Equals(""))
            {
                return false;
            }

            if (item.ProductName == null || item.ProductName.Trim().Equals(""))
            {
                return false;
            }

            if (item.TableId <= 0)
            {
                return false;
            }

            if (item.UserId <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parses the text with ParserUtility.GetIntFromString and hands the number to the int
        /// overload, which does the delete.
        /// </summary>
        public static async Task<bool> DeleteCompositeOrderItemsByTableId(string tableId)
        {
            return await DeleteCompositeOrderItemsByTableId(ParserUtility.GetIntFromString(tableId));
        }

        public static async Task<bool> DeleteCompositeOrderItemsByTableId(int tableId)
        {
            long returnVal = await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).DeleteCompositeOrderItemsByTableId(tableId);
            // Only a result above zero counts as success, so zero or a negative value from the
            // adapter both give false.
            return returnVal > 0;
        }


        public static async Task<long> DeleteAllMarkedCompositeOrderItems()
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).DeleteAllMarkedCompositeOrderItems();
        }

        public static async Task<long> DeleteCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).DeleteCompositeOrderItem(compositeOrderItem);
        }


        /// <summary>
        /// Marks the item as returned and deleted, and clears ServerReadSuccessful so the item is
        /// picked up again by GetOnlyNotServerReadSuccesfullCompositeOrderItems. The three fields
        /// are set before the write, so they stay set even if the update returns zero. Exceptions
        /// from the update are not caught.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemAsDeleted(CompositeOrderItem deletedCompositeOrderItem)
        {
            if (deletedCompositeOrderItem == null)
            {
                return false;
            }

            deletedCompositeOrderItem.IsReturned = true;
            deletedCompositeOrderItem.ServerReadSuccessful = false;
            deletedCompositeOrderItem.Status = CompositeOrderItem.StatusDelete;

            long retVal = await UpdateCompositeOrderItem(deletedCompositeOrderItem);

            return retVal > 0;
        }

        /// <summary>
        /// Unlike the delete variant, this leaves IsReturned untouched and changes only Status and
        /// ServerReadSuccessful before the update.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemAsPaid(CompositeOrderItem paidCompositeOrderItem)
        {
            if (paidCompositeOrderItem == null)
            {
                return false;
            }

            paidCompositeOrderItem.Status = CompositeOrderItem.StatusBon;
            paidCompositeOrderItem.ServerReadSuccessful = false;
            long retVal = await UpdateCompositeOrderItem(paidCompositeOrderItem);

            return retVal > 0;
        }

        public static async Task<long> InsertCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .InsertCompositeOrderItem(
                compositeOrderItem);
        }

        public static async Task<long> UpdateCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .UpdateCompositeOrderItem(compositeOrderItem);
        }


        /// <summary>
        /// Chooses insert or update by OrderIdName, so it expects a non-null item. The lookup reads
        /// that property before any check, and each branch opens its own adapter.
        /// </summary>
        public static async Task<long> SaveCompositeOrderItem(CompositeOrderItem compositeOrderItem)
        {
            var getCompositeOrderItemFromDb = await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .GetCompositeOrderItemsByOrderItemIdName(compositeOrderItem.OrderIdName);

            // A null result means no row has this OrderIdName yet, so the item is inserted. Any
            // other result sends the item to update.
            if (getCompositeOrderItemFromDb == null)
            {
                return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                    .InsertCompositeOrderItem(compositeOrderItem);
            }

            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .UpdateCompositeOrderItem(compositeOrderItem);
        }

        /// <summary>
        /// Despite the name, this always inserts the whole list through InsertCompositeOrderItems.
        /// It does none of the per-item lookup that SaveCompositeOrderItem does.
        /// </summary>
        public static async Task<long> SaveCompositeOrderItems(List<CompositeOrderItem> toSave)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .InsertCompositeOrderItems(toSave);
        }


        public static async Task<List<CompositeOrderItem>> GetAllCompositeOrderItems()
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).GetAllCompositeOrderItems();
        }

        public static async Task<List<CompositeOrderItem>> GetAllNotReceivedCompositeOrderItems()
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).GetAllNotReceivedCompositeOrderItems();
        }

        public static async Task<List<CompositeOrderItem>> GetAllCompositeOrderItemsByTableId(string tableIdString)
        {
            return await GetAllCompositeOrderItemsByTableId(ParserUtility.GetIntFromString(tableIdString));
        }

        public static async Task<List<CompositeOrderItem>> GetAllCompositeOrderItemsByTableId(int tableId)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).GetAllCompositeOrderItemsByTableId(tableId);
        }

        public static async Task<List<CompositeOrderItem>> GetAllCompositeOrderItemsByTableName(string name)
        {
            var list =
                await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection).GetAllCompositeOrderItemsByTableName(name);
            return list;
        }

        /// <summary>
        /// Adds ProductPrice × ProductCount over the non-null items, and a null list gives 0. For
        /// example, items (2.5 × 2) and (1.0 × 3) give 5 + 3 = 8.
        /// </summary>
        public static async Task<float> GetCompositeOrderItemsTotalSumByTableId(int tableId)
        {
            var compositeOrderItems = await GetAllCompositeOrderItemsByTableId(tableId);
            return compositeOrderItems?.Where(item => item != null).Sum(item => item.ProductPrice * item.ProductCount) ?? 0;
        }

        /// <summary>
        /// Takes the UserName of the first item in the order the adapter returns them. It returns
        /// an empty string when the table has no items or the query returns null.
        /// </summary>
        public static async Task<string> GetFirstUserNameByTableId(int tableId)
        {
            var compositeOrderItem = (await GetAllCompositeOrderItemsByTableId(tableId))?.FirstOrDefault();

            return compositeOrderItem == null ? string.Empty : compositeOrderItem.UserName;
        }

        /// <summary>
        /// Returns an empty list, never null, when nothing is found. It keeps only non-null items
        /// whose IsSaldo is false.
        /// </summary>
        public static async Task<List<CompositeOrderItem>> GetAllCompositeNotBalanceOrderItemsByTableId(int tableId)
        {
            var compositeOrderItemsList = await GetAllCompositeOrderItemsByTableId(tableId);

            if (compositeOrderItemsList == null || compositeOrderItemsList.Count == 0)
            {
                return new List<CompositeOrderItem>();
            }

            return compositeOrderItemsList.Where(item => item != null).Where(item => !item.IsSaldo).ToList();
        }

        /// <summary>
        /// Reads the level details from LevelsModule and treats each level's Id as a table id. It
        /// runs one awaited query per level, one after another, and merges the unbalanced items.
        /// With no levels it returns an empty list.
        /// </summary>
        public static async Task<List<CompositeOrderItem>> GetAllCompositeNotBalanceOrderItemsByLevelId(int levelId)
        {
            var compositeOrderItemsList = new List<CompositeOrderItem>();

            var allLevelsFromDb = await LorsaLio.Module.LevelsModule.GetAllLevelDetailsByLevelId(levelId);

            if (allLevelsFromDb == null || allLevelsFromDb.Count == 0)
            {
                return compositeOrderItemsList;
            }

            foreach (var level in allLevelsFromDb)
            {
                if (level != null)
                {
                    var compositeOrderItems = await GetAllCompositeOrderItemsByTableId(level.Id);

                    if (compositeOrderItems != null && compositeOrderItems.Count > 0)
                    {
                        // The filter runs per level, so a table's balanced items never enter the
                        // merged list.
                        compositeOrderItemsList.AddRange(compositeOrderItems.Where(item => item != null).Where(item => !item.IsSaldo));
                    }
                }
            }

            return compositeOrderItemsList;
        }

        /// <summary>
        /// Unlike the unbalanced counterpart, this returns null for a missing or empty table, so
        /// callers must check for null. A table with items but none balanced gives an empty list.
        /// </summary>
        public static async Task<List<CompositeOrderItem>> GetAllCompositeBalanceOrderItemsByTableId(int tableId)
        {
            var compositeOrderItemsList = await GetAllCompositeOrderItemsByTableId(tableId);

            if (compositeOrderItemsList == null || compositeOrderItemsList.Count == 0)
            {
                return null;
            }

            return compositeOrderItemsList.Where(item => item != null).Where(item => item.IsSaldo).ToList();
        }



        public static async Task<CompositeOrderItem> GetCompositeOrderItemsByOrderItemIdName(string orderItemIdName)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .GetCompositeOrderItemsByOrderItemIdName(orderItemIdName);
        }

        public static async Task<CompositeOrderItem> GetCompositeOrderItemsById(long id)
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .GetCompositeOrderItemsById(id);
        }


        /// <summary>
        /// Does the same sum as GetCompositeOrderItemsTotalSumByTableId, but on a list already in
        /// memory. A null or empty list gives 0.
        /// </summary>
        public static float GetTotalSumFromCompositeOrderItemsList(List<CompositeOrderItem> compositeOrderItemsList)
        {
            if (compositeOrderItemsList == null || compositeOrderItemsList.Count == 0)
            {
                return 0;
            }

            return compositeOrderItemsList.Where(item => item != null).Sum(item => item.ProductPrice * item.ProductCount);
        }

        /// <summary>
        /// The table query runs before the customer check, so a null customer still costs one
        /// database read. Each item then goes through SaveCompositeOrderItem, which means a lookup
        /// and a write per item. Individual save results are ignored: any non-null list, including
        /// an empty one, returns true.
        /// </summary>
        public static async Task<bool> SetCustomersInfoToCompositeOrderItemsByTableId(int tableId, Customer customer)
        {
            var compositeOrderItemsList = await GetAllCompositeOrderItemsByTableId(tableId);

            if (compositeOrderItemsList == null)
            {
                return false;
            }

            if (customer == null)
            {
                return false;
            }


            foreach (var item in compositeOrderItemsList)
            {
                if (item != null)
                {
                    item.CustomerNumber = customer.CustomerNumber;
                    item.CustomerDiscount = customer.CustomerDiscount;

                    await SaveCompositeOrderItem(item);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true for any non-null list, whatever each per-item write reports. Exceptions
        /// from a write stop the loop and propagate, leaving earlier items already changed.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemsStatuses(List<CompositeOrderItem> compositeOrderItemsList, int status)
        {
            if (compositeOrderItemsList == null)
            {
                return false;
            }

            foreach (var item in compositeOrderItemsList)
            {
                if (item != null)
                {
                    item.Status = status;
                    await SetCompositeOrderItemStatusInDb(item, status);
                }
            }

            return true;
        }

        /// <summary>
        /// Succeeds only when the update returns a value above zero. Exceptions are not caught
        /// here.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemStatusInDb(CompositeOrderItem compositeOrderItem, int status)
        {
            if (compositeOrderItem == null)
            {
                return false;
            }

            compositeOrderItem.Status = status;
            long retVal = await UpdateCompositeOrderItem(compositeOrderItem);

            return retVal > 0;
        }

        /// <summary>
        /// A null list returns true here, while the other list setters in this class return false
        /// for null.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemsReturnFlags(List<CompositeOrderItem> compositeOrderItemsList, bool returnFlag)
        {
            if (compositeOrderItemsList == null)
            {
                return true;
            }

            foreach (var item in compositeOrderItemsList)
            {
                if (item != null)
                {
                    item.IsReturned = returnFlag;
                    await SetCompositeOrderItemReturnFlagInDb(item, returnFlag);
                }
            }

            return true;
        }

        /// <summary>
        /// Any exception from the update becomes false. The update's return value is not checked,
        /// so a write that reports zero still returns true, unlike the status and balance variants.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemReturnFlagInDb(CompositeOrderItem compositeOrderItem, bool returnFlag)
        {
            if (compositeOrderItem == null)
            {
                return false;
            }

            compositeOrderItem.IsReturned = returnFlag;

            try
            {
                await UpdateCompositeOrderItem(compositeOrderItem);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true for any non-null list and ignores each per-item result, like the status
        /// setter above.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemsBalanceFlags(List<CompositeOrderItem> compositeOrderItemsList, bool saldoFlag)
        {
            if (compositeOrderItemsList == null)
            {
                return false;
            }

            foreach (var item in compositeOrderItemsList)
            {
                if (item != null)
                {
                    item.IsSaldo = saldoFlag;
                    await SetCompositeOrderItemBalanceFlagInDb(item, saldoFlag);
                }
            }

            return true;
        }

        /// <summary>
        /// Succeeds only when the update returns a value above zero, and exceptions propagate.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemBalanceFlagInDb(CompositeOrderItem compositeOrderItem,
            bool saldoFlag)
        {
            if (compositeOrderItem == null)
            {
                return false;
            }

            compositeOrderItem.IsSaldo = saldoFlag;
            long retVal = await UpdateCompositeOrderItem(compositeOrderItem);

            return retVal > 0;
        }

        /// <summary>
        /// Returns true for any non-null list. Per-item failures are caught inside
        /// SetCompositeOrderItemServerReadSuccessfulFlagInDb and not passed back.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemsServerReadSuccessfulFlags(List<CompositeOrderItem> compositeOrderItemsList, bool serverReadSuccesfullFlag)
        {
            if (compositeOrderItemsList == null)
            {
                return false;
            }

            foreach (var item in compositeOrderItemsList)
            {
                if (item != null)
                {
                    item.ServerReadSuccessful = serverReadSuccesfullFlag;
                    await SetCompositeOrderItemServerReadSuccessfulFlagInDb(item, serverReadSuccesfullFlag);
                }
            }

            return true;
        }

        /// <summary>
        /// Behaves like the return-flag writer: exceptions become false, and the update's returned
        /// count is ignored.
        /// </summary>
        public static async Task<bool> SetCompositeOrderItemServerReadSuccessfulFlagInDb(CompositeOrderItem compositeOrderItem, bool serverReadSuccesfullFlag)
        {
            if (compositeOrderItem == null)
            {
                return false;
            }

            compositeOrderItem.ServerReadSuccessful = serverReadSuccesfullFlag;

            try
            {
                await UpdateCompositeOrderItem(compositeOrderItem);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Joins each non-null item's ToCsv output in list order without adding any separator, so
        /// any line breaks must come from ToCsv itself. A null list gives an empty string.
        /// </summary>
        public static string MakeCsvStringFromCompositeOrderItems(List<CompositeOrderItem> compositeOrderItemsList)
        {
             if (compositeOrderItemsList != null)
            {
                return compositeOrderItemsList.Where(item => item != null).Aggregate(string.Empty, (current, item) => current + item.ToCsv());
            }

            return string.Empty;
        }

        /// <summary>
        /// A null list gives a bare empty string. An empty list still gives the header, prefix and
        /// suffix wrapper with nothing between them.
        /// </summary>
        public static string MakeXmlStringFromCompositeOrderItems(List<CompositeOrderItem> compositeOrderItemsList)
        {
            var returnString = string.Empty;

            if (compositeOrderItemsList == null)
            {
                return string.Empty;
            }

            returnString = compositeOrderItemsList.Where(item => item != null).Aggregate(returnString, (current, item) => current + item.ToXml());

            // The wrapper is built in this order: header, line end, prefix, line end, the item
            // XML, line end, suffix.
            returnString = Constants.XmlHeader + Constants.LineEnd + Constants.XmlPrefix + Constants.LineEnd + returnString + Constants.LineEnd + Constants.XmlSufix;

            return returnString;
        }

        /// <summary>
        /// Puts Constants.LineEnd before every item, so a non-empty result starts with a line
        /// break. Each item is turned into text by its ToString through string concatenation.
        /// </summary>
        public static string ToStringFromCompositeOrderItems(List<CompositeOrderItem> compositeOrderItemsList)
        {
            if (compositeOrderItemsList != null)
            {
                return compositeOrderItemsList.Where(item => item != null).Aggregate(string.Empty, (current, item) => current + Constants.LineEnd + item);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the row count that the adapter's GetRowCount reports.
        /// </summary>
        public static async Task<int> GetCompositeOrderItemsCount()
        {
            return await new CompositeOrderItemsDbAdapter(Constants.MySqlConnection)
                .GetRowCount();
        }

        /// <summary>
        /// Uses the same IsSaldo filter as the table query above but on a list already in memory.
        /// It returns null, not an empty list, for null or empty input.
        /// </summary>
        public static List<CompositeOrderItem> GetOnlyNotSaldedCompositeOrderItems(List<CompositeOrderItem> compositeOrderItemsList)
        {
            if (compositeOrderItemsList == null || compositeOrderItemsList.Count == 0)
            {
                return null;
            }

            return compositeOrderItemsList.Where(item => item != null).Where(item => !item.IsSaldo).ToList();
        }

        /// <summary>
        /// Keeps the non-null items whose ServerReadSuccessful is false. Null or empty input gives
        /// null.
        /// </summary>
        public static List<CompositeOrderItem> GetOnlyNotServerReadSuccesfullCompositeOrderItems(List<CompositeOrderItem> compositeOrderItemsList)
        {
            if (compositeOrderItemsList == null || compositeOrderItemsList.Count == 0)
            {
                return null;
            }

            return compositeOrderItemsList.Where(item => item != null).Where(item => !item.ServerReadSuccessful).ToList();
        }


    }
}
