/*
 * Stores name and URL pairs in settings.tbl_redirects and reads them back by id or as a whole list
 * in ascending id order. Reads open a connection per call and convert rows with
 * GetRedirectFromResult, and writes turn a Redirect into column values with
 * GetContentValuesFromRedirect before passing them to the inherited insert, update and delete
 * helpers. Every write method returns 0 when an exception is thrown instead of letting it escape.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class RedirectDbAdapter : BaseDbAdapter
    {
        #region Constructor

        public RedirectDbAdapter(string connectionString) :
            base(connectionString, DbTableName)
        {
        }

        #endregion Constructor

        #region CRUD

        private const string DbTableName = "settings.tbl_redirects";

        /// <summary>
        /// The integer id is turned into a string to accompany the ? in the query; only the first
        /// matching row is mapped, and null comes back when none exists.
        /// </summary>
        public async Task<Redirect> GetRedirectById(int id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where Id=?",
                    id.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync()) return null;

                    return GetRedirectFromResult(reader);
                }
            }
        }


        /// <summary>
        /// Rows come back sorted by id ascending; a null reader yields the empty list.
        /// </summary>
        public async Task<List<Redirect>> GetAllRedirects()
        {
            var toReturn = new List<Redirect>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} ORDER BY id asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null) return toReturn;

                    while (await reader.ReadAsync())
                    {

                        var x = GetRedirectFromResult(reader);
                        if (x != null)
                            toReturn.Add(x);
                    }
                }
            }

            return toReturn;
        }


        /// <summary>
        /// The column values include Id, so the insert writes whatever Id the Redirect carries
        /// instead of leaving the column out.
        /// </summary>
        public async Task<long> InsertRedirect(Redirect toInsert)
        {
            try
            {
                var contentValue = GetContentValuesFromRedirect(toInsert);

                return await InsertAsync(DbTableName, contentValue);
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        /// <summary>
        /// Matches on Id and writes Id back with the same value, so only Name and Url effectively
        /// change.
        /// </summary>
        public async Task<long> UpdateRedirect(Redirect toUpdate)
        {
            try
            {
                var contentValue = GetContentValuesFromRedirect(toUpdate);

                var result = await UpdateAsync(DbTableName, contentValue, "Id=?", toUpdate.Id.ToString());

                return result;
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        public async Task<long> Delete(Redirect toDelete)
        {
            try
            {
                var result = await DeleteAsync(DbTableName, "Id=?", toDelete.Id.ToString());

                return result;
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        /// <summary>
        /// The where clause compares the constant 1 with the bound value "1", which holds for every
        /// row, so all redirects are removed.
        /// </summary>
        public async Task<long> DeleteAll()
        {
            try
            {
                var result = await DeleteAsync(DbTableName, "1=?", 1.ToString());

                return result;
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        #endregion CRUD

        #region Helper Functions
        
        /// <summary>
        /// A null toSave throws inside the try; the exception is swallowed and an empty
        /// ContentValues is returned, which the insert and update methods then pass on unchanged.
        /// </summary>
        public static ContentValues GetContentValuesFromRedirect(Redirect toSave)
        {
            var contentValues = new ContentValues();

            try
            {
                contentValues.Put("Id", toSave.Id);
                contentValues.Put("Name", toSave.Name);
                contentValues.Put("Url", toSave.Url);
            }
            catch (Exception)
            {
                // ignored
            }

            return contentValues;
        }

        /// <summary>
        /// Reads the current row without advancing the reader; Id must be readable as a 32-bit
        /// integer and Name and Url as text.
        /// </summary>
        public static Redirect GetRedirectFromResult(DbDataReader reader)
        {
            var toReturn = new Redirect()
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                Name = reader.GetString(reader.GetOrdinal("Name")),
                Url = reader.GetString(reader.GetOrdinal("Url"))
            };

            return toReturn;
        }

        #endregion Helper Functions
    }
}
