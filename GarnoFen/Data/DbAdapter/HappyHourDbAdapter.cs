/*
 * Reads and writes happy-hour rows of settings.tbl_happyhour. Each read method creates a new MySQL
 * connection from Constants.MySqlConnection and stores it in the inherited Connection property. It
 * then opens the connection, runs one SELECT through RawQueryCommand and maps each row with
 * GetHappyHourFromResult; the using block disposes the connection when the method returns. Write
 * methods pass a ContentValues map from GetContentValuesFromHappyHour, or an ID or category
 * condition, to the inherited InsertAsync, UpdateAsync and DeleteAsync. Any exception they raise
 * becomes a return of 0. Both converters use the same column names, so a column rename has to be
 * made in both.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using GarnoFen;
using IxnoNo;

namespace GarnoFen.Data.DbAdapter
{
    public class HappyHourDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Table name passed to the base constructor and to every insert, update and delete here.
        /// The SELECT statements spell the same name out literally, so a change here must be
        /// repeated in them.
        /// </summary>
        private const string DbTableName = "settings.tbl_happyhour";

        public HappyHourDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<HappyHour> GetLastCreated()
        {
            // Sorting by highest ID first and using LIMIT 0, 1 keeps a single row. With IDs 4, 9
            // and 12, the row with ID 12 is returned, so the largest ID counts as the last
            // created.
            var rawQuery = "SELECT * FROM settings.tbl_happyhour ORDER BY ID DESC LIMIT 0, 1";
            // The new connection is stored in the shared Connection property before
            // RawQueryCommand is called, and it is disposed at the end of this block.
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                // A freshly created connection is closed, so Open runs here, synchronously, before
                // the asynchronous query starts.
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                using (var cmd = this.RawQueryCommand(rawQuery))
                {
                    var dbm = await cmd.ExecuteReaderAsync();


                    // A missing reader or an empty result yields null instead of an exception.
                    // Otherwise only the first row is mapped.
                    if (dbm == null || !await dbm.ReadAsync())
                    {
                        return null;
                    }

                    return GetHappyHourFromResult(dbm);
                }
            }
        }

        public async Task<HappyHour> GetHappyHourById(int happyHourId)
        {
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                //Filter
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_happyhour where ID=?", new[] { "" + happyHourId }))
                {
                    // The ID goes in as a string in the argument array that goes with the ?
                    // placeholder, rather than being spliced into the SQL text. An unknown ID
                    // returns null below.
                    var dbm = await cmd.ExecuteReaderAsync();


                    if (dbm == null || !await dbm.ReadAsync())
                    {
                        return null;
                    }

                    return GetHappyHourFromResult(dbm);
                }
            }
        }
        /// <summary>
        /// Get amount of happy hours for the categoryId
        /// </summary>
        public async Task<int> GetHappyHoursCountByCategoryId(int categoryId)
        {
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                //Filter
                using (var cmd = this.RawQueryCommand($"SELECT COUNT(*) AS HHCOUNT FROM settings.tbl_happyhour where categorieID=?", new[] { "" + categoryId }))
                {
                    // COUNT(*) always produces one row, even when nothing matches. A category with
                    // no happy hours gives 0 and one with two rows gives 2, so the fallback 0
                    // below only covers a missing reader or row.
                    var dbm = await cmd.ExecuteReaderAsync();


                    if (dbm == null || !await dbm.ReadAsync())
                    {
                        return 0;
                    }

                    // The value is read through the HHCOUNT alias given in the query, so the alias
                    // and this name must match.
                    return GetIntValueByName(dbm, "HHCOUNT");
                }
            }
        }

        /// <summary>
        /// Get happy hours for the categoryId and weekday number
        /// </summary>
        public async Task<List<HappyHour>> GetHappyHoursByCategoryIdAndWeekDayNumber(int categoryId, int weekDayNumber)
        {
            // The list starts empty, so a search with no matching rows returns an empty list
            // rather than null.
            var happyHourList = new List<HappyHour>();
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                //Filter
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_happyhour where categorieID=? and weekDayNumber=? order by ID asc", new[] { "" + categoryId, "" + weekDayNumber }))
                {
                    var dbm = await cmd.ExecuteReaderAsync();
                    // Every matching row is read in ID order, so several happy hours on the same
                    // category and weekday come back with the lowest ID first.
                    while (dbm != null && await dbm.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(dbm);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                    return happyHourList;
                }
            }
        }

        /// <summary>
        /// Get all happy hours
        /// </summary>
        public async Task<List<HappyHour>> GetAllHappyHours()
        {
            var happyHourList = new List<HappyHour>();
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                // Rows are sorted by category, then weekday, then ID. For example, (category 1,
                // day 2, ID 7) comes before (1, 3, 4), which comes before (2, 1, 1).
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_happyhour order by categorieID asc, weekDayNumber asc, ID asc"))
                {
                    var dbm = await cmd.ExecuteReaderAsync();
                    while (dbm != null && await dbm.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(dbm);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                    return happyHourList;
                }
            }
        }

        /// <summary>
        /// Get all happy hours by the category id
        /// </summary>
        public async Task<List<HappyHour>> GetAllHappyHoursByCategoryId(int categoryId)
        {
            var happyHourList = new List<HappyHour>();
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                // Returns every weekday of the category in one list, ordered only by ID.
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_happyhour where categorieID=? order by ID asc", new[] { "" + categoryId }))
                {
                    var dbm = await cmd.ExecuteReaderAsync();
                    while (dbm != null && await dbm.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(dbm);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                    return happyHourList;
                }
            }
        }

        /// <summary>
        /// Get all happy hours by productId
        /// </summary>
        public async Task<List<HappyHour>> GetAllHappyHoursByProductId(int productId)
        {
            var happyHourList = new List<HappyHour>();
            using (this.Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (this.Connection.State == System.Data.ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
                // Filters on the productID column alone, whatever the category or weekday.
                using (var cmd = this.RawQueryCommand($"SELECT * FROM settings.tbl_happyhour where productID=? order by ID asc", new[] { "" + productId }))
                {
                    var dbm = await cmd.ExecuteReaderAsync();
                    while (dbm != null && await dbm.ReadAsync())
                    {
                        var happyHour = GetHappyHourFromResult(dbm);
                        if (happyHour != null)
                        {
                            happyHourList.Add(happyHour);
                        }
                    }
                    return happyHourList;
                }
            }
        }

        /// <summary>
        /// Insert a happy hour into database
        /// </summary>
        public async Task<long> InsertHappyHour(HappyHour happyHour)
        {
            // Any failure, including a null happyHour, ends in 0, so callers cannot tell an error
            // from a result of 0.
            try
            {
                // The map holds no ID, so the ID of the new row is left to the table.
                var cv = GetContentValuesFromHappyHour(happyHour);
                return await InsertAsync(DbTableName, cv);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Delete the happy hour from database
        /// </summary>
        /// <param name="happyHour">happy hour to delete</param>
        public async Task<long> DeleteHappyHour(HappyHour happyHour)
        {
            try
            {
                // Only happyHour.Id is used; the other fields do not need to match the stored row.
                // A null happyHour throws inside the try and yields 0.
                return await DeleteAsync(DbTableName, "ID=?", new[] { "" + happyHour.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Delete all happy hours by categorieId
        /// </summary>
        public async Task<long> DeleteHappyHoursByCategorieId(int categorieId)
        {
            try
            {
                // Removes every row of the category in one statement, whatever its product or
                // weekday.
                return await DeleteAsync(DbTableName, "categorieID=?", new[] { "" + categorieId });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Delete all happy hours from table
        /// </summary>
        public async Task<long> DeleteAllHappyHours()
        {
            try
            {
                // With no condition and no arguments, the delete is not filtered by any column.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Update the happy hour in database
        /// </summary>
        /// <param name="happyHour">happy hour to update</param>
        public async Task<long> UpdateHappyHour(HappyHour happyHour)
        {
            try
            {
                var cv = GetContentValuesFromHappyHour(happyHour);
                // Overwrites all mapped columns of the row whose ID equals happyHour.Id. The ID
                // itself never changes, because the map does not contain it.
                return await UpdateAsync(DbTableName, cv, "ID=?", new[] { "" + happyHour.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #region converters

        /// <summary>
        /// Wrap happy hour from result
        /// </summary>
        private static HappyHour GetHappyHourFromResult(DbDataReader reader)
        {
            // Columns are looked up by name with GetOrdinal, so their order in SELECT * does not
            // matter. A NULL in any of them makes the typed getter throw, and that exception
            // leaves the calling read method.
            var hh = new HappyHour
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                CategoryId = reader.GetInt32(reader.GetOrdinal("categorieID")),
                ProductId = reader.GetInt32(reader.GetOrdinal("productID")),
                WeekDayNumber = reader.GetInt32(reader.GetOrdinal("weekDayNumber")),
                StartHour = reader.GetInt32(reader.GetOrdinal("beginnHour")),
                StartMinute = reader.GetInt32(reader.GetOrdinal("beginnMinute")),
                EndHour = reader.GetInt32(reader.GetOrdinal("endHour")),
                EndMinute = reader.GetInt32(reader.GetOrdinal("endMinute")),
                Discount = reader.GetFloat(reader.GetOrdinal("discount")),
            };

            return hh;
        }

        /// <summary>
        /// Get ContentValues from happy hour
        /// </summary>
        private static ContentValues GetContentValuesFromHappyHour(HappyHour toWrap)
        {
            // Writes the same columns the reader maps, except ID, under the table's own names such
            // as categorieID and beginnHour.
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
