/*
 * Keeps a running turnover total in settings.tbl_rksv and reports it as a long. GetTurnover reads
 * the turnover column of the row with id 1 and returns 0 when that row is absent or any exception
 * occurs. IncrementTurnover first counts the table's rows on its own connection, closes that
 * connection, then adds to row 1 or inserts a first row through ExecuteRawAsync.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class ConfigDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_config";

        public ConfigDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        public async Task<long> GetTurnover()
        {
            try
            {
                // The connection is stored in the inherited Connection field and disposed when the
                // using block ends.
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (Connection.State == System.Data.ConnectionState.Closed)
                    {
                        Connection.Open();
                    }
                    
                    using (MySqlCommand cmd = RawQueryCommand($"SELECT * FROM settings.tbl_rksv WHERE id = 1", null))
                    {
                        DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                        if (dataReader == null || !await dataReader.ReadAsync())
                        {
                            return 0;
                        }

                        // Only the first row read is used, since the query filters on id 1.
                        return GetLongValueByName(dataReader, "turnover");
                    }
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public async Task<int> IncrementTurnover(long increment)
        {
            int row = 0;
            int count = 0;
            try
            {
                using (Connection = new MySqlConnection(Constants.MySqlConnection))
                {
                    if (Connection.State == System.Data.ConnectionState.Closed)
                    {
                        Connection.Open();
                    }
                    
                    using (MySqlCommand cmd =
                        RawQueryCommand($"SELECT COUNT(*) AS COUNT FROM settings.tbl_rksv", null))
                    {
                        // A failure here returns 0 from the catch below, so no update or insert is
                        // attempted.
                        DbDataReader dataReader = await cmd.ExecuteReaderAsync();
                        if (dataReader == null || !await dataReader.ReadAsync())
                        {
                            return 0;
                        }

                        count = GetIntValueByName(dataReader, "COUNT");
                    }
                }
            }
            catch (Exception)
            {
                return 0;
            }
            // With 500 stored and an increment of 250, the UPDATE leaves 750 in row 1; on an empty
            // table, an increment of 250 inserts a 'standart' row holding 250.
            if (count != 0)
            {
                try
                {
                    var text = "UPDATE settings.tbl_rksv SET turnover = turnover + " + increment + " WHERE id = 1;";
                    row = await ExecuteRawAsync(text, null);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    var text = "INSERT INTO settings.tbl_rksv (settingName, turnover) VALUES ('standart', " + increment + ");";
                    row = await ExecuteRawAsync(text, null);
                }
                catch (Exception)
                {
                }
            }
            // This is the result of ExecuteRawAsync, or 0 if the write threw.
            return row;
        }
    }
}
