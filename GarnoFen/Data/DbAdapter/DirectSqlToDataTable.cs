/*
 * Static helpers that run SQL on a connection string read from Constants.MySqlConnection.
 * ReturnTable fills a DataTable from a query. InsertQuery runs a non-query command and reports
 * success as a bool. Both accept an optional list of strings, which is bound as unnamed parameters
 * in list order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public static class DirectSqlToDataTable
    {
        /// <summary>
        /// This is captured once when the type is initialized and then used by both methods.
        /// </summary>
        private static readonly string ConnectionString = Constants.MySqlConnection;

        // Parameter 1 ist das SQL-Statement velches geprüft werden soll. Die Parameterliste kann NULL sein wenn es keine Parameter gibt.
        public static DataTable ReturnTable(string query, List<string> parameters = null)
        {
            // Any exception, whether from the adapter, a parameter or the fill, is swallowed, and
            // the still-empty table is returned.
            var toReturn = new DataTable();
            try
            {
                var mda = new MySqlDataAdapter(query, ConnectionString);
                if (parameters != null)
                {
                    foreach (var s in parameters)
                    {
                        // The values go onto the adapter's SelectCommand, so they apply to the
                        // query used by Fill.
                        mda.SelectCommand.Parameters.AddWithValue("", s);
                    }
                }

                // The command builder is attached to the adapter only for the fill and is disposed
                // right after it.
                using (new MySqlCommandBuilder(mda))
                {
                    mda.Fill(toReturn);
                }
            }
            catch (Exception e)
            {

            }
            
            return toReturn;
        }
        
        //Parameter 1 ist das SQL-Statement velches geprüft werden soll. Die Parameterliste kann NULL sein wenn es keine Parameter gibt.
        public static bool InsertQuery(string query, List<string> parameters = null)
        {
            var connection = new MySqlConnection(ConnectionString);
            var cmd = new MySqlCommand()
            {
                Connection = connection,
                CommandType = CommandType.Text
            };

            // Opening happens outside the try, so an unreachable server throws to the caller
            // instead of returning false.
            connection.Open();

            cmd.CommandText = query;

            if (parameters != null)
            {
                foreach (var s in parameters)
                {
                    cmd.Parameters.AddWithValue("", s);
                }
            }
            
            try
            {
                // The affected-row count is discarded, so true means only that no exception was
                // thrown; a statement matching zero rows still returns true.
                cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // The connection is closed on the failure path here and on the success path below.
                connection.Close();
                return false;
            }

            connection.Close();
            return true;
        }
    }
}
