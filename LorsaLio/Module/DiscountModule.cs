/*
 * Discount operations that forward to DiscountDbAdapter. Saving picks insert or update by first
 * looking the discount up by id.
 */
using System;
using System.Collections.Generic;
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using LorsaLio.Utility;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public class DiscountModule
    {
        public static async Task<Discount> GetLastCreatedDiscount()
        {
            return await new DiscountDbAdapter(Constants.MySqlConnection).GetLastCreated();
        }

        public static async Task<List<Discount>> GetAllDiscounts()
        {
            return await new DiscountDbAdapter(Constants.MySqlConnection).GetAllDiscounts();
        }

        public static async Task<bool> SaveDiscount(Discount toSave)
        {
            // Makes two round trips: the lookup is awaited first, then a null result selects
            // InsertDiscount and any other result selects UpdateDiscount, each through a new
            // adapter. A final result of 0 or more counts as success.
            return (await (await new DiscountDbAdapter(Constants.MySqlConnection).GetDiscountById(toSave.DiscountId) ==null ?
                        new DiscountDbAdapter(Constants.MySqlConnection).InsertDiscount(toSave) :
                        new DiscountDbAdapter(Constants.MySqlConnection).UpdateDiscount(toSave))) >= 0;

        }

        public static async Task<bool> DeleteDiscount(Discount toDelete)
        {
            // Unlike saving, deletion reports true only for a result above zero.
            return (await new DiscountDbAdapter(Constants.MySqlConnection).DeleteDiscount(toDelete)) > 0;
        }

      
    }
}
