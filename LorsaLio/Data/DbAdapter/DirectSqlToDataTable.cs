/*
 * Static helpers that run caller-supplied SQL against Constants.MySqlConnection, filling a
 * DataTable for reads and executing a non-query for writes, with optional positional string
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public static class DirectSqlToDataTable
    {
        private static readonly string ConnectionString = Constants.MySqlConnection;

        /// <summary>
        /// Any failure is swallowed and the table is returned as filled so far, empty when the
        /// error comes before any row, so an empty result can mean no rows or an error.
        /// </summary>
        public static DataTable ReturnTable(string query, List<string> parameters = null)
        {
            var table = new DataTable();
            try
            {
                var dataAdapter = new MySqlDataAdapter(query, ConnectionString);
                if (parameters != null)
                    foreach (var parameter in parameters)
                    {
                        // Unnamed parameters bind to the ? marks in list order.
                        dataAdapter.SelectCommand.Parameters.AddWithValue("", parameter);
                    }

                using (new MySqlCommandBuilder(dataAdapter))
                {
                    dataAdapter.Fill(table);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return table;
        }

        /// <summary>
        /// Returns false when the command throws and true otherwise, closing the connection on both
        /// paths; a failure in Open is not caught and propagates.
        /// </summary>
        public static bool InsertQuery(string query, List<string> parameters = null)
        {
            var connection = new MySqlConnection(ConnectionString);

            var command = new MySqlCommand {Connection = connection, CommandType = CommandType.Text};
            connection.Open();
            command.CommandText = query;
            if (parameters != null)
                foreach (var parameter in parameters)
                {
                    command.Parameters.AddWithValue("", parameter);
                }

            try
            {
                command.ExecuteNonQuery();
            }
            catch (Exception)
            {
                connection.Close();
                return false;
            }

            connection.Close();
            return true;
        }
    }
}
