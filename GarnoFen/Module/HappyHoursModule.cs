/*
 * A static facade over HappyHourDbAdapter. Each method opens a new adapter on
 * Constants.MySqlConnection, awaits one or two adapter calls and, for writes, turns the
 * affected-row count into a bool. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GarnoFen.Data.DbAdapter;
using GarnoFen.Utility;
using IxnoNo;

namespace GarnoFen.Module
{

    public class HappyHoursModule
    {

        public static async Task<HappyHour> GetLastCreatedHappyHour()
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.GetLastCreated();
        }

        public static async Task<List<HappyHour>> GetAllHappyHours()
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.GetAllHappyHours();
        }

        public static async Task<List<HappyHour>> GetAllHappyHoursByCategoryId(int categoryId)
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.GetAllHappyHoursByCategoryId(categoryId);
        }

        public static async Task<HappyHour> GetHappyHourById(int happyHourlId)
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.GetHappyHourById(happyHourlId);
        }

        /// <summary>
        /// Parses the string with ParserUtility and delegates to the int overload.
        /// </summary>
        public static async Task<HappyHour> GetHappyHourById(string happyHourId)
        {
            return await GetHappyHourById(ParserUtility.GetIntFromString(happyHourId));
        }

        /// <summary>
        /// Upsert by Id: an existing row is updated, otherwise a new one is inserted. The result is
        /// true only when the chosen call reports more than zero rows, and the method takes two
        /// database round trips.
        /// </summary>
        public static async Task<bool> SaveHappyHour(HappyHour happyHour)
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);

            return
                await (await adapter.GetHappyHourById(happyHour.Id) != null
                    ? adapter.UpdateHappyHour(happyHour)
                    : adapter.InsertHappyHour(happyHour)) > 0;
        }

        public static async Task<bool> DeleteHappyHour(HappyHour happyHour)
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            // Deleting a row that does not exist reports zero and so returns false.
            return await adapter.DeleteHappyHour(happyHour) > 0;
        }

        public static async Task<bool> DeleteHappyHoursByCategoryId(int categoryId)
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.DeleteHappyHoursByCategorieId(categoryId) > 0;
        }

        /// <summary>
        /// An already empty table also returns false.
        /// </summary>
        public static async Task<bool> DeleteAllHappyHours()
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.DeleteAllHappyHours() > 0;
        }

        /// <summary>
        /// Passes the adapter's row count through unchanged.
        /// </summary>
        public static async Task<int> GetHappyHoursCount()
        {
            var adapter = new HappyHourDbAdapter(Constants.MySqlConnection);
            return await adapter.GetRowCount();
        }
    }

}
