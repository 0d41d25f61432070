/*
 * Manages happy-hour discount rules in settings.tbl_happyhour; each rule ties a category and a
 * product to a weekday, a start and end hour and minute, and a discount. Lookups open a fresh
 * MySqlConnection in the inherited Connection member, run a RawQueryCommand query, and map rows
 * through GetHappyHourFromResult, which reads columns with the reader's own typed getters.
 * Inserts, updates and deletes hand a ContentValues set or a where clause to the base InsertAsync,
 * UpdateAsync and DeleteAsync, and return 0 if any exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class HappyHourDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_happyhour";

        public HappyHourDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Returns the rule with the highest ID, or null when the table is empty. LIMIT 0, 1 skips
        /// no rows and keeps one.
        /// </summary>
        public async Task<HappyHour> GetLastCreated()
        {
            var cmd = "SELECT * FROM " + DbTableName + " ORDER BY ID DESC LIMIT 0, 1";
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Passes null as the argument list, since this query has no placeholders.
                using (var command = RawQueryCommand(cmd, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetHappyHourFromResult(reader);
                }
            }
        }

        public async Task<HappyHour> GetHappyHourById(int happyHourId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName + " where ID=?",
                    happyHourId.ToString()))
                {
                    // ID is matched exactly, so at most the first returned row is mapped; null
                    // means no rule has that ID.
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetHappyHourFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Counts the rules for one category. COUNT(*) without GROUP BY yields one row even when
        /// nothing matches, and the HHCOUNT alias lets the base getter find that column by name.
        /// </summary>
        public async Task<int> GetHappyHoursCountByCategoryId(int categoryId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT COUNT(*) AS HHCOUNT FROM " + DbTableName + " where categorieID=?",
                        categoryId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return 0;
                    }

                    return GetIntValueByName(reader, "HHCOUNT");
                }
            }
        }

        /// <summary>
        /// Both filters must match. For categoryId 3 and weekDayNumber 5, only rows with
        /// categorieID 3 and weekDayNumber 5 come back, in ascending ID order.
        /// </summary>
        public async Task<List<HappyHour>> GetHappyHoursByCategoryIdAndWeekDayNumber(int categoryId, int weekDayNumber)
        {
            var happyHourList = new List<HappyHour>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM " + DbTableName +
                        " where categorieID=? and weekDayNumber=? order by ID asc",
                        categoryId.ToString(), weekDayNumber.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return happyHourList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(reader);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                }
            }
            return happyHourList;
        }

        public async Task<List<HappyHour>> GetAllHappyHours()
        {
            var happyHourList = new List<HappyHour>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Sorting by category, then weekday, then ID groups the rules the same way the
                // per-category and per-weekday lookups filter them.
                using (var command =
                    RawQueryCommand("SELECT * FROM " + DbTableName +
                                    " order by categorieID asc, weekDayNumber asc, ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return happyHourList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(reader);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                }
            }
            return happyHourList;
        }

        public async Task<List<HappyHour>> GetAllHappyHoursByCategoryId(int categoryId)
        {
            var happyHourList = new List<HappyHour>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Returns every weekday's rules for the category, ordered by ID only, so rules of
                // different weekdays are interleaved.
                using (var command =
                    RawQueryCommand(
                        "SELECT * FROM " + DbTableName +
                        " where categorieID=? order by ID asc",
                        categoryId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return happyHourList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(reader);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                }
            }
            return happyHourList;
        }

        /// <summary>
        /// Filters on productID alone, regardless of category or weekday.
        /// </summary>
        public async Task<List<HappyHour>> GetAllHappyHoursByProductId(int productId)
        {
            var happyHourList = new List<HappyHour>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand("SELECT * FROM " + DbTableName + " where productID=? order by ID asc",
                        productId.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return happyHourList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(reader);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                }
            }
            return happyHourList;
        }


        /// <summary>
        /// Returns InsertAsync's result, or 0 when mapping or inserting throws. ID is not among the
        /// written values, so happyHour.Id does not set the stored row's ID.
        /// </summary>
        public async Task<long> InsertHappyHour(HappyHour happyHour)
        {
            try
            {
                var cv = GetContentValuesFromHappyHour(happyHour);
                return await InsertAsync(DbTableName, cv);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the DeleteAsync result, or 0 on any exception. A null happyHour throws on the Id
        /// access inside the try, so it also yields 0.
        /// </summary>
        public async Task<long> DeleteHappyHour(HappyHour happyHour)
        {
            try
            {
                return await DeleteAsync(DbTableName, "ID=?", happyHour.Id.ToString());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes the rules whose categorieID equals the given value and returns DeleteAsync's
        /// result, or 0 if it throws.
        /// </summary>
        public async Task<long> DeleteHappyHoursByCategorieId(int categorieId)
        {
            try
            {
                return await DeleteAsync(DbTableName, "categorieID=?", categorieId.ToString());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Passes no where clause or arguments to DeleteAsync.
        /// </summary>
        public async Task<long> DeleteAllHappyHours()
        {
            try
            {
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Overwrites all mapped columns of the row whose ID equals happyHour.Id. ID is used only
        /// in the where clause, so it never changes.
        /// </summary>
        public async Task<long> UpdateHappyHour(HappyHour happyHour)
        {
            try
            {
                var cv = GetContentValuesFromHappyHour(happyHour);

                return await UpdateAsync(DbTableName, cv, "ID=?", happyHour.Id.ToString());
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        #region private methods

        /// <summary>
        /// Looks up each column's ordinal and reads it with the reader's typed getters. A missing
        /// column or a NULL value throws instead of defaulting, and the read methods have no
        /// try/catch, so that exception reaches the caller. The beginnHour and beginnMinute columns
        /// feed StartHour and StartMinute, and discount is read as a float.
        /// </summary>
        private static HappyHour GetHappyHourFromResult(DbDataReader reader)
        {
            var happyHour = new HappyHour
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                CategoryId = reader.GetInt32(reader.GetOrdinal("categorieID")),
                ProductId = reader.GetInt32(reader.GetOrdinal("productID")),
                WeekDayNumber = reader.GetInt32(reader.GetOrdinal("weekDayNumber")),
                StartHour = reader.GetInt32(reader.GetOrdinal("beginnHour")),
                StartMinute = reader.GetInt32(reader.GetOrdinal("beginnMinute")),
                EndHour = reader.GetInt32(reader.GetOrdinal("endHour")),
                EndMinute = reader.GetInt32(reader.GetOrdinal("endMinute")),
                Discount = reader.GetFloat(reader.GetOrdinal("discount"))
            };
            return happyHour;
        }

        /// <summary>
        /// Writes eight columns whose names match those GetHappyHourFromResult reads, including the
        /// categorieID and beginn spellings; the ID column is left out.
        /// </summary>
        private static ContentValues GetContentValuesFromHappyHour(HappyHour toWrap)
        {
            var cv = new ContentValues();

            cv.Put("categorieID", toWrap.CategoryId);
            cv.Put("productID", toWrap.ProductId);
            cv.Put("weekDayNumber", toWrap.WeekDayNumber);
            cv.Put("beginnHour", toWrap.StartHour);
            cv.Put("beginnMinute", toWrap.StartMinute);
            cv.Put("endHour", toWrap.EndHour);
            cv.Put("endMinute", toWrap.EndMinute);
            cv.Put("discount", toWrap.Discount);

            return cv;
        }

        #endregion
    }
}
