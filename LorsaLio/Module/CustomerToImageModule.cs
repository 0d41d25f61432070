/*
 * Thin async wrappers over CustomersToImagesDbAdapter for links between customers and images. Each
 * call creates a new adapter with Constants.MySqlConnection and awaits one adapter method.
 */
using System.Collections.Generic;
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using MySql.Data.MySqlClient;
using MoreLinq;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public static class CustomerToImageModule
    {
        public static async Task<List<CustomerToImage>> GetUrlsByCustomerIdAsync(int customerId)
        {
            return await new CustomersToImagesDbAdapter(Constants.MySqlConnection)
                .GetUrlsByCustomerIdAsync(customerId);
        }

        /// <summary>
        /// Reports success only when the adapter returns a value above zero, so a result of 0 or a
        /// negative result both map to false.
        /// </summary>
        public static async Task<bool> SaveRelationAsync(CustomerToImage toSave)
        {
          return  await new CustomersToImagesDbAdapter(Constants.MySqlConnection).InsertRelationAsync(toSave)> 0;
                
           
        }

        public static async Task<bool> DeleteRelationAsync(CustomerToImage toDelete)
        {
            return await new CustomersToImagesDbAdapter(Constants.MySqlConnection).DeleteRelationAsync(toDelete) > 0;
        }
        /// <summary>
        /// Removes links by customer id and returns true only for an adapter result above zero.
        /// </summary>
        public static async Task<bool> DeleteRelationRangeAsync(int customerId)
        {
            return await new CustomersToImagesDbAdapter(Constants.MySqlConnection).DeleteRelationRangeAsync(customerId) > 0;
        }

    }
}
