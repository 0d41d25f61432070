/*
 * Passes returned-order-item operations to ReturnedOrderItemsDbAdapter, creating a new adapter on
 * each call. Insert and delete methods report success only for a positive count, so whenever the
 * adapter returns 0 they report false. Read methods return the adapter's result unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{

    public static class ReturnedOrderItemsModule
    {
        public static async Task<bool> InsertReturnedOrderItem(ReturnedOrderItem returnedOrderItem)
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection)
                .InsertReturnedOrderItem(returnedOrderItem) > 0;
        }
        
        /// <summary>
        /// The whole list goes to the adapter in one call. True only needs a positive count from
        /// the adapter, not proof that every item was written.
        /// </summary>
        public static async Task<bool> BulkInsertReturns(List<ReturnedOrderItem> toWriteItems)
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection)
                .BulkInsertReturnedOrderItems(toWriteItems) > 0;
        }
        
        public static async Task<bool> DeleteReturnedOrderItem(ReturnedOrderItem returnedOrderItem)
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection)
                .DeleteReturnedOrderItem(returnedOrderItem) > 0;
        }
        
        public static async Task<bool> DeleteAllReturnedOrderItems()
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection)
                .DeleteAllReturnedOrderItems() > 0;
        }
        
        /// <summary>
        /// Looks up one item by its order-item id name. The adapter decides the result when no row
        /// or several rows match.
        /// </summary>
        public static async Task<ReturnedOrderItem> GetReturnedOrderItemByOrderIdName(string orderIdName)
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection)
                .GetReturnedOrderItemsByOrderItemIdName(orderIdName);
        }
        
        public static async Task<List<ReturnedOrderItem>> GetAllReturnedOrderItems()
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection)
                .GetAllReturnedOrderItems();
        }
        
        public static async Task<int> GetCanceledOrderItemsCount()
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection).GetRowCount();
        }

        /// <summary>
        /// Returns the adapter's structure check of the canceled items table without changing it.
        /// </summary>
        public static async Task<bool> CheckCanceledOrderItemsTableStructure()
        {
            return await new ReturnedOrderItemsDbAdapter(Constants.MySqlConnection).CheckTableStructurFromStornedOrderItems();
        }


    }
}
