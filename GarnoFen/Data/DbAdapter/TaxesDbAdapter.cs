/*
 * Reads and writes tax rates in settings.tbl_tax, mapping rows to Tax objects and Tax objects back
 * to column/value pairs. Each query opens its own connection from Constants.MySqlConnection and
 * runs a statement built by RawQueryCommand. Inserts, updates and deletes go through the inherited
 * helpers and report 0 on any exception. Rows whose Status equals Tax.TaxStatusDeleted are left
 * out of the list, name and ID lookups, but not out of GetLastCreated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoNo;

namespace GarnoFen.Data.DbAdapter
{
    public class TaxesDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_tax";

        public TaxesDbAdapter(string connectionString) : base(connectionString, "settings.tbl_tax") { }
     
        public async Task<Tax> GetLastCreated()
        {
            // Takes the row with the highest ID without a Status filter, so a tax marked deleted
            // can be returned.
            string command = "SELECT * FROM settings.tbl_tax ORDER BY ID DESC LIMIT 0, 1";

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                using (var sqlCommand = RawQueryCommand(command, null))
                {
                    // A null reader or an empty table yields null.
                    var reader = await sqlCommand.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetTaxFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Read all taxes from database
        /// </summary>
        /// <returns>taxesList; If no taxes are in database, returns empty list</returns>
        public async Task<List<Tax>> GetAllTaxes()
        {
            var taxesList = new List<Tax>();

            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // The deleted status is bound as text and excluded, and the highest ID comes first
                // in the list.
                using (var command = RawQueryCommand($"SELECT * FROM settings.tbl_tax where Status!=? order by ID desc",
                    new[] { Tax.TaxStatusDeleted + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                        return taxesList;

                    while (await reader.ReadAsync())
                    {
                        var tax = GetTaxFromResult(reader);
                        if (tax != null)
                            taxesList.Add(tax);
                    }
                }
            }

            return taxesList;
        }

        /// <summary>
        /// Read Tax by its name
        /// </summary>
        /// <param name="taxName">tax name</param>
        /// <returns>Tax; returns tax object or null if not found</returns>
        public async Task<Tax> GetTaxByName(string taxName)
        {
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // If several non-deleted taxes share a name, the descending order makes the one
                // with the highest ID win; a null name becomes "" and matches only empty names.
                using (var command = RawQueryCommand($"SELECT * FROM settings.tbl_tax where Name=? and Status!=? order by ID desc",
                    new[] { taxName ?? "", Tax.TaxStatusDeleted + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;
                    
                    return GetTaxFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Read Tax by its primary key
        /// </summary>
        /// <param name="taxId">tax primary key</param>
        /// <returns>Tax; returns tax object or null if not found</returns>
        public async Task<Tax> GetTaxById(int taxId)
        {
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                    Connection.Open();

                // A row whose Status is the deleted value is treated as absent, so this returns
                // null for it.
                using (var command = RawQueryCommand($"SELECT * FROM settings.tbl_tax where ID=? and Status!=? order by ID desc",
                    new[] { taxId + "", Tax.TaxStatusDeleted + "" }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !await reader.ReadAsync())
                        return null;

                    return GetTaxFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Insert Tax in database
        /// </summary>
        /// <param name="tax">Tax that should be added to database</param>
        /// <returns>
        /// The row ID of the newly inserted row, or 0 if an error occurred.
        /// </returns>
        public async Task<long> InsertAsyncTax(Tax tax)
        {
            try
            {
                // Any exception, including a null tax dereferenced while building the pairs, is
                // caught below and turned into 0.
                ContentValues contentValues = GetContentValuesFromTax(tax);
                var result = await InsertAsync(DbTableName, contentValues);
                return result;
            }
            catch (Exception e)
            {
                return 0;
            }

        }

        public async Task<long> UpdateTax(Tax tax)
        {
            try
            {
                ContentValues contentValues = GetContentValuesFromTax(tax);
                // Keyed on tax.Id, bound separately because GetContentValuesFromTax never writes
                // ID; 0 comes back on any exception.
                var result = await UpdateAsync(DbTableName, contentValues, "ID=?", new[] { tax.Id + "" });
                return result;
            }
            catch (Exception e)
            {
                return 0;
            }

        }

        public async Task<long> DeleteAllTaxes()
        {
            try
            {
                // Null where-clause and arguments go to DeleteAsync for the whole table; an
                // exception gives 0.
                return await DeleteAsync(DbTableName, null,
                    null);
            }
            catch (Exception e)
            {
                return 0;

            }
        }

        /// <summary>
        /// Check if table is currently available and has the expected structure
        /// </summary>
        /// <returns>true if the columns could be queried, otherwise false</returns>
        public async Task<bool> CheckTableStructureFromTaxes()
        {
            // Names each expected column explicitly, plus ID in the ORDER BY, so the statement
            // fails if one is missing.
            string command = " SELECT Tax, Name,Description, Country, Status, DeviceID  FROM settings.tbl_tax order by ID asc";

            try
            {
                await ExecuteRawAsync(command, null);
            }
            catch (Exception e)
            {
                // Any exception gives false, so an unreachable server reads the same as a missing
                // column.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read Tax from Results when executing queries
        /// </summary>
        /// <param name="reader">Results which should parsed in Object Model</param>
        /// <returns>Tax object</returns>
        private Tax GetTaxFromResult(System.Data.Common.DbDataReader reader)
        {
            // Every column read here must be non-NULL or the typed getter throws; DeviceID is
            // written by GetContentValuesFromTax but not read back.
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
        /// Writes no ID, so inserts get a key from the database and updates pass the key as a
        /// separate argument.
        /// </summary>
        private static ContentValues GetContentValuesFromTax(Tax tax)
        {
            ContentValues contentValues = new ContentValues();
            contentValues.Put("Tax", tax.TaxValue);
            var name = tax.Name;
            contentValues.Put("Name", name);
            var description = tax.Description;
            contentValues.Put("Description", description);
            contentValues.Put("Country", tax.Country);
            contentValues.Put("Status", tax.Status);
            contentValues.Put("DeviceID", tax.DeviceId);
            return contentValues;
        }
    }
}
