/*
 * Reads and writes tax definitions in settings.tbl_tax through the BaseDbAdapter helpers. Rows
 * become Tax objects through GetTaxFromResult, and Tax objects become column values through
 * GetContentValuesFromTax. Each query opens its own MySqlConnection from Constants.MySqlConnection
 * and stores it in the inherited Connection member. Every lookup except GetLastCreated skips rows
 * whose Status equals Tax.TaxStatusDeleted, so setting that status hides a tax without removing
 * its row. Write methods return 0 on any exception.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class TaxesDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_tax";

        public TaxesDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<Tax> GetLastCreated()
        {
            // LIMIT 0, 1 means offset 0 and one row, so with ORDER BY ID DESC this is the row with
            // the highest ID. There is no Status filter, so the result can be a tax marked
            // deleted.
            var defaultSqlQuery = "SELECT * FROM " + DbTableName + " ORDER BY ID DESC LIMIT 0, 1";
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand(defaultSqlQuery))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetTaxFromResult(reader);
                }
            }
        }

        public async Task<List<Tax>> GetAllTaxes()
        {
            var taxesList = new List<Tax>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Only non-deleted taxes are returned, highest ID first.
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where Status!=? order by ID desc",
                    new[] {Tax.TaxStatusDeleted.ToString()}))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return taxesList;
                    }

                    while (await reader.ReadAsync())
                    {
                        var tax = GetTaxFromResult(reader);
                        if (tax != null)
                        {
                            taxesList.Add(tax);
                        }
                    }
                }
            }

            return taxesList;
        }

        public async Task<Tax> GetTaxByName(string taxName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // If several non-deleted rows share the name, the one with the highest ID is
                // returned, since only the first row is mapped. A null name is sent as an empty
                // string.
                using (var command = RawQueryCommand($"SELECT * FROM {DbTableName} where Name=? and Status!=? order by ID desc",
                    new[] {taxName ?? "", Tax.TaxStatusDeleted.ToString()}))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetTaxFromResult(reader);
                }
            }
        }

        public async Task<Tax> GetTaxById(int taxId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command =
                    RawQueryCommand($"SELECT * FROM {DbTableName} where ID=? and Status!=? order by ID desc",
                        new[] {taxId.ToString(), Tax.TaxStatusDeleted.ToString()}))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetTaxFromResult(reader);
                }
            }
        }

        public async Task<long> InsertAsyncTax(Tax tax)
        {
            try
            {
                var contentValues = GetContentValuesFromTax(tax);
                // Any exception, including one raised while building the values, gives 0.
                return await InsertAsync(DbTableName, contentValues);
            }
            catch (Exception exception)
            {
                return 0;
            }
        }

        public async Task<long> UpdateTax(Tax tax)
        {
            try
            {
                var contentValues = GetContentValuesFromTax(tax);
                // The row is matched by tax.Id, and Id is not among the written values, so the key
                // stays as it is.
                return await UpdateAsync(DbTableName, contentValues, "ID=?", new[] {tax.Id.ToString()});
            }
            catch (Exception exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAllTaxes()
        {
            try
            {
                // Only the table name is passed, with no condition.
                return await DeleteAsync(DbTableName);
            }
            catch (Exception exception)
            {
                return 0;
            }
        }

        public async Task<bool> CheckTableStructureFromTaxes()
        {
            // Selects every column that GetContentValuesFromTax writes. If the query throws, for
            // example because one of these columns does not exist, the result is false.
            var sqlQuery =
                $" SELECT Tax, Name,Description, Country, Status, DeviceID  FROM {DbTableName} order by ID asc";

            try
            {
                await ExecuteRawAsync(sqlQuery);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        #region private methods

        /// <summary>
        /// DeviceID is written by GetContentValuesFromTax but is not set from the row here. None of
        /// these columns is checked for DBNull before its typed getter is called.
        /// </summary>
        private Tax GetTaxFromResult(DbDataReader reader)
        {
            return new Tax
            {
                Id = reader.GetInt32(reader.GetOrdinal("ID")),
                TaxValue = reader.GetFloat(reader.GetOrdinal("Tax")),
                Name = reader.GetString(reader.GetOrdinal("Name")),
                Description = reader.GetString(reader.GetOrdinal("Description")),
                Country = reader.GetInt32(reader.GetOrdinal("Country")),
                Status = reader.GetInt32(reader.GetOrdinal("Status"))
            };
        }

        /// <summary>
        /// Content values from tax.
        /// tax to content values
        /// </summary>
        /// <returns>The content values from tax.</returns>
        /// <param name="tax">Tax.</param>
        static ContentValues GetContentValuesFromTax(Tax tax)
        {
            var contentValues = new ContentValues();
            // Only these six columns are written; ID is left out, so inserts leave the key to the
            // table.
            contentValues.Put("Tax", tax.TaxValue);

            contentValues.Put("Name", tax.Name);

            contentValues.Put("Description", tax.Description);

            contentValues.Put("Country", tax.Country);
            contentValues.Put("Status", tax.Status);
            contentValues.Put("DeviceID", tax.DeviceId);
            return contentValues;
        }

        #endregion
    }
}
