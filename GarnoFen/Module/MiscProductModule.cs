/*
 * Reads, saves and deletes MiscProduct rows, creating a fresh MiscProductDbAdapter on
 * Constants.MySqlConnection for each database call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GarnoFen.Data.DbAdapter;
using GarnoFen.Utility;
using IxnoNo;

namespace GarnoFen.Module
{
    public static class MiscProductModule
    {
        public static async Task<List<MiscProduct>> GetAllMiscProducts()
        {
            var allAreas = await new MiscProductDbAdapter(Constants.MySqlConnection).GetAllMiscProducts().ConfigureAwait(false);

            return allAreas;
        }

        /// <summary>
        /// Loads a single MiscProduct by id; whatever the adapter returns, including null, is
        /// passed on.
        /// </summary>
        public static async Task<MiscProduct> GetAreaById(int areaId)
        {
            var area = await new MiscProductDbAdapter(Constants.MySqlConnection).GetMiscProductById(areaId).ConfigureAwait(false);
            return area;
        }

        /// <summary>
        /// Works as an upsert: a lookup by misc.Id decides between update and insert, costing two
        /// round trips, and success means the adapter returned a value above zero.
        /// </summary>
        public static async Task<bool> SaveMiscProduct(MiscProduct misc)
        {
            var affectedRows = 0L;
            var existing = await new MiscProductDbAdapter(Constants.MySqlConnection).GetMiscProductById(misc.Id).ConfigureAwait(false);
            if (existing != null)
                affectedRows = await new MiscProductDbAdapter(Constants.MySqlConnection).UpdateMiscProduct(misc).ConfigureAwait(false);
            else
                affectedRows = await new MiscProductDbAdapter(Constants.MySqlConnection).InsertMiscProduct(misc).ConfigureAwait(false);

            return affectedRows > 0L;
        }

        public static async Task<bool> DeleteMiscProduct(MiscProduct misc)
        {
            // Returns true only when the adapter reports more than zero affected rows.
            var affectedRows = await new MiscProductDbAdapter(Constants.MySqlConnection).DeleteMiscProduct(misc).ConfigureAwait(false);
            return affectedRows > 0L;
        }
    }
}
