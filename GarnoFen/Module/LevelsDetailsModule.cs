/*
 * A static facade over LevelDetailDbAdapter in which each call opens a new adapter, plus
 * GetAllDetailsWithOrders, which combines level details with CompositeOrderItemModule data into
 * entries carrying unpaid totals. Save and delete report true only when the adapter affects at
 * least one row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarnoFen.Data.DbAdapter;
using GarnoFen.Utility;
using IxnoNo;

namespace GarnoFen.Module
{

    public class LevelsDetailModule
    {

        public static async Task<LevelDetail> GetLastCreatedLevelDetail()
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.GetLastCreated();
        }

        public static async Task<List<LevelDetail>> GetAllLevelDetails()
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.GetAllLevelDetails();
        }

        public static async Task<LevelDetail> GetLevelDetailById(int levelDetailId)
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.GetLevelDetailById(levelDetailId);
        }

        public static async Task<LevelDetail> GetLevelDetailByName(string levelDetailName)
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.GetLevelDetailByName(levelDetailName);
        }

        public static async Task<List<LevelDetail>> GetLevelDetailsByLevelId(int levelDetailId)
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.GetLevelDetailsByLevelId(levelDetailId);
        }

        /// <summary>
        /// Parses the string with ParserUtility and delegates to the int overload.
        /// </summary>
        public static async Task<LevelDetail> GetLevelDetailById(string levelDetailId)
        {
            return await GetLevelDetailById(ParserUtility.GetIntFromString(levelDetailId));
        }

        public static async Task<bool> DeleteLevelDetail(LevelDetail levelDetail)
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.DeleteLevelDetail(levelDetail) > 0;
        }

        /// <summary>
        /// Upsert: updates when a row with levelDetail.Id exists, else inserts. The result is true
        /// when more than zero rows are affected.
        /// </summary>
        public static async Task<bool> SaveLevelDetail(LevelDetail levelDetail)
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);

            return
                await (await adapter.GetLevelDetailById(levelDetail.Id) != null
                    ? adapter.UpdateLevelDetail(levelDetail)
                    : adapter.InsertLevelDetail(levelDetail)) > 0;
        }

        public static async Task<int> GetLevelDetailsCount()
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.GetRowCount();
        }

        public static async Task<bool> DetailHasOrders(int detailId)
        {
            var adapter = new LevelDetailDbAdapter(Constants.MySqlConnection);
            return await adapter.DetailHasOrders(detailId);
        }
        
        #region High-Level Methods

        /// <summary>
        /// Builds one entry for each level detail that has unbalanced items, then one synthetic
        /// entry for each TableName among items whose TableId is -5000. Details without items are
        /// left out.
        /// </summary>
        public static async Task<List<LevelDetail>> GetAllDetailsWithOrders()
        {

            var detailList = new List<LevelDetail>();
            //Tischbestellungen
            foreach (var table in await GetAllLevelDetails())
            {
                // Items are filtered again on TableId, so only those matching this detail are
                // summed.
                var items = (await CompositeOrderItemModule.GetAllCompositeNotBalanceOrderItemsByTableId(table.Id)).Where(compositeOrderItem => compositeOrderItem.TableId == table.Id)
                    .Select(compositeOrderItem => new { compositeOrderItem.FullPrice }).ToList();
                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        // Adds onto the UnpaidDetail already on the object from
                        // GetAllLevelDetails; for example, items priced 10 and 5 raise it by 15.
                        table.UnpaidDetail += item.FullPrice;
                    }
                    detailList.Add(table);
                }
            }

            //Terminalbestellungen
            var query = (await CompositeOrderItemModule.GetAllCompositeOrderItems())
                .Where(x => x.TableId == -5000)
                .ToArray();
            // The -5000 items come from GetAllCompositeOrderItems rather than the not-balanced
            // query. Grouping by TableName gives one entry per name.
            var grouped = query.GroupBy(x => x.TableName);
            foreach (var g in grouped)
            {
                // Each group becomes a LevelDetail with Id -5000, so these entries differ only by
                // Name. For example, prices 2.5 and 4 under name A give UnpaidDetail 6.5.
                detailList.Add(new LevelDetail { Id = -5000, Name = g.Key, UnpaidDetail = g.Sum(x => x.FullPrice), Description = "Terminal Bestellung" });
            }

            return detailList;
        }
        
        #endregion

    }

}
