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
        private string ConnectionString { get; set; }

        public DataTableDbAdapter(string connectionString) : base(connectionString, string.Empty)
        {
            ConnectionString = connectionString;
        }

        public async Task<DataTable> GetDataTableFromQuery(string query)
        {
            var gdt = new DataTable();

            try
            {
                var mySqlDataAdapter = new MySqlDataAdapter(query, new MySqlConnection(ConnectionString));
                await mySqlDataAdapter.FillAsync(gdt);
            }
            catch (Exception e)
            {
                throw;
            }
            return gdt;
        }

        public DataTable GetDataTableFromQueryStandard(string query)
        {
            var gdt = new DataTable();

            try
            {
                var mySqlDataAdapter = new MySqlDataAdapter(query, new MySqlConnection(ConnectionString));

                mySqlDataAdapter.Fill(gdt);
            }
            catch (Exception e)
            {
                throw;
            }

            return gdt;
        }

        public static async Task<int> WriteCom(string writeCom, List<string> entries)
        {
            var con01 = new MySqlConnection(Constants.MySqlConnection);
            var command = new MySqlCommand {Connection = con01, CommandType = CommandType.Text};
            con01.Open();
            command.CommandText = writeCom;
            foreach (var i in entries)
                command.Parameters.AddWithValue("", i);
            var toReturn = 0;
            try
            {
                toReturn = await command.ExecuteNonQueryAsync();
            }
            catch (Exception x)
            {
                Console.WriteLine(x);
            }

            con01.Close();

            return toReturn;
        }
    }
}
