/*
 * Static wrappers over KdsDbAdapter for processed orders. Each call constructs new adapters on the
 * shared MySQL connection setting and returns the adapter's result unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class KdsModule
    {
        public static async Task<List<ProcessedKdsOrder>> GetAllProcessedOrders()
        {
            return await new KdsDbAdapter(Constants.MySqlConnection).GetAllProcessedOrders();
        }

        public static async Task<bool> DeleteProcessedKdsOrder(ProcessedKdsOrder toDelete)
        {
            return await new KdsDbAdapter(Constants.MySqlConnection).DeleteProcessedKdsOrder(toDelete);
        }

        public static async Task<bool> DeleteAllProcessedKdsOrder()
        {
            return await new KdsDbAdapter(Constants.MySqlConnection).DeleteAllProcessedKdsOrders();
        }

        /// <summary>
        /// Inserts when no order with toSave.Id exists and updates otherwise. It returns the raw
        /// long from whichever operation ran, not a bool.
        /// </summary>
        public static async Task<long> SaveProcessedKdsOrder(ProcessedKdsOrder toSave)
        {
            return (await new KdsDbAdapter(Constants.MySqlConnection).GetProcessedKdsOrderById(toSave.Id) == null
                ? await new KdsDbAdapter(Constants.MySqlConnection).InsertProcessedKdsOrder(toSave)
                : await new KdsDbAdapter(Constants.MySqlConnection).UpdateProcessedKdsOrder(toSave));
        }
    }
}
