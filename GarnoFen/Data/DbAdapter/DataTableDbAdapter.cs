/*
 * Runs SQL text to fill a System.Data.DataTable, in both an awaitable and a blocking form, and
 * runs a write command with positional string values. The two fill methods use the connection
 * string given to the constructor. WriteCom is static and uses Constants.MySqlConnection. The base
 * class is given an empty table name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class DataTableDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// This holds the constructor argument so that each fill can build its own connection from
        /// it.
        /// </summary>
        private string ConnectionString { get; set; }
        public DataTableDbAdapter(string connectionString) : base(connectionString, String.Empty)
        {
            ConnectionString = connectionString;
        }

        public async Task<System.Data.DataTable> GetDataTableFromQuery(string query)
        {
            var table = new System.Data.DataTable();

            try
            {
                // No Open call is made because the data adapter opens a closed connection for the
                // fill and closes it afterwards. Any exception is swallowed, so a failed query
                // returns an empty table.
                var mda = new MySqlDataAdapter(query, new MySqlConnection(ConnectionString));
                await mda.FillAsync(table);
            }
            catch (Exception e)
            {

            }

            return table;
        }

        public System.Data.DataTable GetDataTableFromQueryStandard(string query)
        {
            var table = new System.Data.DataTable();

            try
            {
                var mda = new MySqlDataAdapter(query, new MySqlConnection(ConnectionString));
                // This is the blocking form of the method above, with the same empty-table result
                // on failure.
                mda.Fill(table);
            }
            catch (Exception e)
            {

            }

            return table;
        }

        public static async Task<int> WriteCom(string writeCom, List<string> entries)
        {
            var connection = new MySqlConnection(Constants.MySqlConnection);
            var cmd = new MySqlCommand()
            {
                Connection = connection,
                CommandType = CommandType.Text
            };
            // Open sits outside the try, so a connection failure throws to the caller. A failing
            // command is only written to the console and gives 0.
            connection.Open();
            cmd.CommandText = writeCom;
            foreach (var s in entries)
            {
                // Each entry is added as an unnamed parameter in list order, so its position in
                // entries is all that ties it to the command text.
                cmd.Parameters.AddWithValue("", s);
            }

            var toReturn = 0;
            try
            {
                // ExecuteNonQueryAsync gives the affected-row count, which is returned as is; a
                // failure leaves 0.
                toReturn = await cmd.ExecuteNonQueryAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

            connection.Close();

            return toReturn;
        }
    }
}
