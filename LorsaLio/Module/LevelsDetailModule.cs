/*
 * Static wrappers over LevelDetailDbAdapter, following the same new-adapter-per-call pattern as
 * the other modules. GetAllDetailsWithOrders also combines level details with
 * CompositeOrderItemModule items to build a list of entries that carry unpaid totals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public  class LevelsDetailModule
    {
        public static async Task<LevelDetail> GetLastCreatedLevelDetail()
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLastCreated();
        }

        public static async Task<List<LevelDetail>> GetAllLevelDetails()
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetAllLevelDetails();
        }

        public static async Task<LevelDetail> GetLevelDetailById(int levelDetailId)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailById(levelDetailId);
        }

        public static async Task<LevelDetail> GetLevelDetailByName(string levelDetailName)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailByName(levelDetailName);
        }

        /// <summary>
        /// The argument goes to the adapter as a level id, despite its parameter name.
        /// </summary>
        public static async Task<List<LevelDetail>> GetLevelDetailsByLevelId(int levelDetailId)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailsByLevelId(levelDetailId);
        }

        public static async Task<LevelDetail> GetLevelDetailById(string levelDetailId)
        {
            return await GetLevelDetailById(ParserUtility.GetIntFromString(levelDetailId));
        }

        public static async Task<bool> DeleteLevelDetail(LevelDetail levelDetail)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).DeleteLevelDetail(levelDetail) > 0;
        }

        /// <summary>
        /// Works as an upsert: it inserts when no detail with the same Id is found and updates
        /// otherwise. True means the adapter returned more than zero.
        /// </summary>
        public static async Task<bool> SaveLevelDetail(LevelDetail levelDetail)
        {
            return (await new LevelDetailDbAdapter(Constants.MySqlConnection).GetLevelDetailById(levelDetail.Id) ==
                    null
                ? await new LevelDetailDbAdapter(Constants.MySqlConnection).InsertLevelDetail(levelDetail)
                : await new LevelDetailDbAdapter(Constants.MySqlConnection).UpdateLevelDetail(levelDetail)) > 0;
        }

        public static async Task<int> GetLevelDetailsCount()
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).GetRowCount();
        }

        public static async Task<bool> DetailHasOrders(int detailId)
        {
            return await new LevelDetailDbAdapter(Constants.MySqlConnection).DetailHasOrders(detailId);
        }

        /// <summary>
        /// Runs one query per level detail for unbalanced composite items and sums their FullPrice
        /// into that detail's UnpaidDetail. Details with no such items are left out. It then
        /// appends one synthetic entry per TableName among all composite items with TableId -5000.
        /// The returned list holds real details first, in the adapter's order, then these groups.
        /// </summary>
        public static async Task<List<LevelDetail>> GetAllDetailsWithOrders()
        {
            var detailList = new List<LevelDetail>();

            foreach (var table in await GetAllLevelDetails())
            {
                // The where clause filters again by TableId on top of the per-table query.
                var compsitePrice = 
                    (from compositeOrderItem in await CompositeOrderItemModule.GetAllCompositeNotBalanceOrderItemsByTableId(table.Id) where compositeOrderItem.TableId == table.Id select compositeOrderItem.FullPrice).ToList();

                // Details without open items are skipped, so they never appear in the result.
                if (compsitePrice.ToList().Count <= 0) continue;
                foreach (var price in compsitePrice.ToList())
                {
                    // Adds onto whatever UnpaidDetail the loaded detail already held. Prices 3.50
                    // and 2.00 on a detail starting at 0 give 5.50.
                    table.UnpaidDetail = table.UnpaidDetail + price;
                }

                detailList.Add(table);
            }

            // This takes all composite items, not only the unbalanced ones. Items sharing a
            // TableName form one group; two items named "T1" priced 3.50 and 2.00 give one entry
            // with Name "T1" and UnpaidDetail 5.50.
            foreach (var group in (await CompositeOrderItemModule.GetAllCompositeOrderItems()).Where(x =>
                        x.TableId == -5000).ToArray()
                    .GroupBy(x => x.TableName))
            {
                // Every synthetic entry reuses Id -5000, so callers cannot tell them apart by Id,
                // only by Name.
                detailList.Add(new LevelDetail()
                {
                    Id = -5000,
                    Name = group.Key,
                    UnpaidDetail = group.Sum(x => x.FullPrice),
                    Description = "Terminal Bestellung"
                });
            }

            return detailList;
        }
    }
}
