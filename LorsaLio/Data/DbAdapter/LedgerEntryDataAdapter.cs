/*
 * Reads one ledger row from storage.ledger by ID and maps it to a LedgerEntry. GetLedgerById opens
 * its own MySQL connection through the inherited Connection member, runs a parameterized query via
 * the base RawQueryCommand, and passes the positioned reader to GetLedgerFormResult, which copies
 * only the Id and UserId columns.
 */
using IxnoNo;
using System;
using System.Threading.Tasks;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Data.Common;

namespace LorsaLio.Data.DbAdapter
{
    public class LedgerEntryDataAdapter : BaseDbAdapter
    {
        const string DbTableName = "storage.ledger";

        public LedgerEntryDataAdapter(string connectionString, string dbTableName) : base(connectionString, dbTableName)
        {

        }



        public async Task<LedgerEntry> GetLedgerById(int areaId)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                var sqlCommand = $"SELECT * FROM storage.ledger where ID=?";
                // areaId goes as a string in a one-element array, for RawQueryCommand to pair with
                // the ? placeholder.
                using (var command = RawQueryCommand(sqlCommand, new[] { areaId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // Null comes back when the reader is null or no row matched; otherwise only
                    // the first row is mapped.
                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }


                    return (GetLedgerFormResult(reader));

                }
            }
        }


        private static LedgerEntry GetLedgerFormResult(DbDataReader reader)
        {
            return new LedgerEntry()
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                UserId = reader.GetInt32(reader.GetOrdinal("UserId")),

            };
        }

    }
}
