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

        public static DataTable ReturnTable(string query, List<string> parameters = null)
        {
            var gdt = new DataTable();
            try
            {
                var gDataAdapter = new MySqlDataAdapter(query, ConnectionString);
                if (parameters != null)
                    foreach (var i in parameters)
                    {
                        gDataAdapter.SelectCommand.Parameters.AddWithValue("", i);
                    }

                using (new MySqlCommandBuilder(gDataAdapter))
                {
                    gDataAdapter.Fill(gdt);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return gdt;
        }

        public static bool InsertQuery(string query, List<string> parameters = null)
        {
            var con01 = new MySqlConnection(ConnectionString);

            var command = new MySqlCommand {Connection = con01, CommandType = CommandType.Text};
            con01.Open();
            command.CommandText = query;
            if (parameters != null)
                foreach (var i in parameters)
                {
                    command.Parameters.AddWithValue("", i);
                }

            try
            {
                command.ExecuteNonQuery();
            }
            catch (Exception)
            {
                con01.Close();
                return false;
            }

            con01.Close();
            return true;
        }
    }
}
