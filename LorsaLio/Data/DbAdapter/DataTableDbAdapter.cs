/*
 * Runs SQL text supplied by the caller. Two methods fill a DataTable from a query, one
 * asynchronously and one synchronously, and a static method executes a write command with
 * positional parameters and reports the affected row count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class DataTableDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Kept for the two fill methods; WriteCom is static and uses Constants.MySqlConnection
        /// instead.
        /// </summary>
        private string ConnectionString { get; set; }

        public DataTableDbAdapter(string connectionString) : base(connectionString, string.Empty)
        {
            ConnectionString = connectionString;
        }

        public async Task<DataTable> GetDataTableFromQuery(string query)
        {
            var table = new DataTable();

            try
            {
                // The adapter opens the unopened connection for the fill and closes it again; the
                // catch rethrows, so errors reach the caller.
                var mySqlDataAdapter = new MySqlDataAdapter(query, new MySqlConnection(ConnectionString));
                await mySqlDataAdapter.FillAsync(table);
            }
            catch (Exception e)
            {
                throw;
            }
            return table;
        }

        public DataTable GetDataTableFromQueryStandard(string query)
        {
            var table = new DataTable();

            try
            {
                var mySqlDataAdapter = new MySqlDataAdapter(query, new MySqlConnection(ConnectionString));

                mySqlDataAdapter.Fill(table);
            }
            catch (Exception e)
            {
                throw;
            }

            return table;
        }

        public static async Task<int> WriteCom(string writeCom, List<string> entries)
        {
            var connection = new MySqlConnection(Constants.MySqlConnection);
            var command = new MySqlCommand {Connection = connection, CommandType = CommandType.Text};
            connection.Open();
            command.CommandText = writeCom;
            // Each entry is added with an empty name, so entries bind to the ? placeholders by
            // position, in list order.
            foreach (var entry in entries)
                command.Parameters.AddWithValue("", entry);
            var toReturn = 0;
            try
            {
                // Returns the affected row count. On failure the exception is printed and 0 is
                // returned, while an error in Open above is not caught.
                toReturn = await command.ExecuteNonQueryAsync();
            }
            catch (Exception x)
            {
                Console.WriteLine(x);
            }

            connection.Close();

            return toReturn;
        }
    }
}
