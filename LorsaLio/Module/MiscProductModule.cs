/*
 * Thin async wrappers load, save and delete MiscProduct records, and each call builds a new
 * MiscProductDbAdapter on Constants.MySqlConnection.
 */
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public static class MiscProductModule
    {
        public static async Task<List<MiscProduct>> GetAllMiscProducts()
        {
            return await new MiscProductDbAdapter(Constants.MySqlConnection).GetAllMiscProducts().ConfigureAwait(true);
        }

        public static async Task<MiscProduct> GetAreaById(int areaId)
        {
            return await new MiscProductDbAdapter(Constants.MySqlConnection).GetMiscProductById(areaId).ConfigureAwait(true);
        }

        /// <summary>
        /// Looks the product up by Id first. No record means insert and an existing one means
        /// update, and the value either call returns must be above zero for true.
        /// </summary>
        public static async Task<bool> SaveMiscProduct(MiscProduct misc)
        {
            // decide whether to insert or update new object
            long result = (await new MiscProductDbAdapter(Constants.MySqlConnection).GetMiscProductById(misc.Id).ConfigureAwait(true) == null
                ? await new MiscProductDbAdapter(Constants.MySqlConnection).InsertMiscProduct(misc).ConfigureAwait(true)
                : await new MiscProductDbAdapter(Constants.MySqlConnection).UpdateMiscProduct(misc).ConfigureAwait(true));

            // return result
            return result > 0;
        }

        /// <summary>
        /// Reports true when the adapter's delete result is above zero.
        /// </summary>
        public static async Task<bool> DeleteMiscProduct(MiscProduct misc)
        {
            return (await new MiscProductDbAdapter(Constants.MySqlConnection).DeleteMiscProduct(misc).ConfigureAwait(true) > 0);
        }
    }
}
