/*
 * Static wrappers over HappyHourDbAdapter. Each method constructs new adapters on the shared MySQL
 * connection setting and awaits them. Write and delete results become bools by testing whether the
 * adapter returned a value above zero.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public class HappyHoursModule
    {
        public static async Task<HappyHour> GetLastCreatedHappyHour()
        {
            return await new HappyHourDbAdapter(Constants.MySqlConnection).GetLastCreated();
        }

        public static async Task<List<HappyHour>> GetAllHappyHours()
        {
            return await new HappyHourDbAdapter(Constants.MySqlConnection).GetAllHappyHours();
        }

        public static async Task<List<HappyHour>> GetAllHappyHoursByCategoryId(int categoryId)
        {
            return await new HappyHourDbAdapter(Constants.MySqlConnection).GetAllHappyHoursByCategoryId(categoryId);
        }

        public static async Task<HappyHour> GetHappyHourById(int happyHourlId)
        {
            return await new HappyHourDbAdapter(Constants.MySqlConnection).GetHappyHourById(happyHourlId);
        }

        /// <summary>
        /// Converts the text id with ParserUtility and delegates to the integer overload.
        /// </summary>
        public static async Task<HappyHour> GetHappyHourById(string happyHourId)
        {
            return await GetHappyHourById(ParserUtility.GetIntFromString(happyHourId));
        }

        /// <summary>
        /// Works as an upsert: if no happy hour with the same Id is found, it inserts; otherwise it
        /// updates. Lookup and write use separate adapter instances. True means the chosen
        /// operation returned more than zero.
        /// </summary>
        public static async Task<bool> SaveHappyHour(HappyHour happyHour)
        {
            return (await new HappyHourDbAdapter(Constants.MySqlConnection).GetHappyHourById(happyHour.Id) == null
                ? await new HappyHourDbAdapter(Constants.MySqlConnection).InsertHappyHour(happyHour)
                : await new HappyHourDbAdapter(Constants.MySqlConnection).UpdateHappyHour(happyHour)) > 0;
        }

        public static async Task<bool> DeleteHappyHour(HappyHour happyHour)
        {
            return await new HappyHourDbAdapter(Constants.MySqlConnection).DeleteHappyHour(happyHour) > 0;
        }

        public static async Task<bool> DeleteHappyHoursByCategoryId(int categoryId)
        {
            // False when the adapter reports zero, for example when the category has no happy
            // hours to delete.
            return await new HappyHourDbAdapter(Constants.MySqlConnection).DeleteHappyHoursByCategorieId(categoryId) > 0;
        }

        public static async Task<bool> DeleteAllHappyHours()
        {
            // Also false when the adapter reports nothing deleted.
            return await new HappyHourDbAdapter(Constants.MySqlConnection).DeleteAllHappyHours() > 0;
        }

        public static async Task<int> GetHappyHoursCount()
        {
            return await new HappyHourDbAdapter(Constants.MySqlConnection).GetRowCount();
        }
    }
}
