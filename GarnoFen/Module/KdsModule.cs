/*
 * A static facade over KdsDbAdapter for processed Kds orders; each call opens a new adapter on
 * Constants.MySqlConnection and returns the adapter's result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GarnoFen.Data.DbAdapter;
using IxnoNo;

namespace GarnoFen.Module
{

    public static class KdsModule
    {

        public static async Task<List<ProcessedKdsOrder>> GetAllProcessedOrders()
        {
            var adapter = new KdsDbAdapter(Constants.MySqlConnection);
            return await adapter.GetAllProcessedOrders();
        }

        public static async Task<bool> DeleteProcessedKdsOrder(ProcessedKdsOrder toDelete)
        {
            var adapter = new KdsDbAdapter(Constants.MySqlConnection);
            // The adapter's bool is returned unchanged.
            return await adapter.DeleteProcessedKdsOrder(toDelete);
        }

        public static async Task<bool> DeleteAllProcessedKdsOrder()
        {
            var adapter = new KdsDbAdapter(Constants.MySqlConnection);
            return await adapter.DeleteAllProcessedKdsOrders();
        }

        /// <summary>
        /// Inserts when no row with toSave.Id exists and updates otherwise. The adapter's long
        /// result is returned as is, not reduced to a bool as in the other modules.
        /// </summary>
        public static async Task<long> SaveProcessedKdsOrder(ProcessedKdsOrder toSave)
        {
            var adapter = new KdsDbAdapter(Constants.MySqlConnection);
            if (await adapter.GetProcessedKdsOrderById(toSave.Id) == null)
            {
                return await adapter.InsertProcessedKdsOrder(toSave);
            }
            return await adapter.UpdateProcessedKdsOrder(toSave);
        }
    }

}
