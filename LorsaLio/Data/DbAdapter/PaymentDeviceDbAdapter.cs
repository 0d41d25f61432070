/*
 * Reads payment device rows from settings.tbl_payment_devices and turns each into a
 * PaymentDeviceUser. Each public query method assigns a new MySqlConnection to the inherited
 * Connection member and opens it before calling RawQueryCommand, and the using block disposes that
 * connection when the method returns. GetLastCreated and Get(int) map only the first row or return
 * null, while Get() collects every row in ascending Id order. GetDeviceFromResult is the row
 * mapper all three share.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using IxnoNo;
using MySql.Data.MySqlClient;
using System.Data.Common;

namespace LorsaLio.Data.DbAdapter
{
    public class PaymentDeviceDbAdapter : BaseDbAdapter
    {

        /// <summary>
        /// Used only by the parameterless Get; the other queries write the table name inline.
        /// </summary>
        const string DbTableName = "settings.tbl_payment_devices";

        public PaymentDeviceDbAdapter(string connectionString, string dbTableName) : base(connectionString, dbTableName)
        {

        }

        public async Task<PaymentDeviceUser> GetLastCreated()
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // Ordering by Id descending with LIMIT 0, 1 keeps only the row with the largest
                // Id; for Ids 3, 8 and 5 it returns row 8, and an empty table gives null.
                var sqlCommand = $"SELECT * FROM settings.{"tbl_payment_devices"} ORDER BY Id DESC LIMIT 0, 1";
                using (var command = RawQueryCommand(sqlCommand, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }


                    return (GetDeviceFromResult(reader));

                }
            }
        }

        public async Task<PaymentDeviceUser> Get(int id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                var sqlCommand = $"SELECT * FROM settings.{"tbl_payment_devices"} where Id=?";
                // The id goes as a string in a one-element array, for RawQueryCommand to bind to
                // the ? placeholder.
                using (var command = RawQueryCommand(sqlCommand, new[] { id.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null || !(await reader.ReadAsync()))
                    {
                        return null;
                    }


                    return (GetDeviceFromResult(reader));

                }
            }
        }

        public async Task<List<PaymentDeviceUser>> Get()
        {
            List<PaymentDeviceUser> resultCollection = new List<PaymentDeviceUser>();

            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                var sqlCommand = $"SELECT * FROM {DbTableName} order by Id asc";
                using (var command = RawQueryCommand(sqlCommand, null))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // A null reader yields an empty list rather than null, as does a query that
                    // returns no rows.
                    if (reader == null)
                    {
                        return resultCollection;
                    }

                    while (await reader.ReadAsync())
                    {
                        var currentRead = GetDeviceFromResult(reader);
                        if (currentRead != null)
                        {
                            resultCollection.Add(currentRead);
                        }

                    }
                }
            }
            return resultCollection;
        }

        /// <summary>
        /// Columns are looked up by name, so their order in SELECT * does not matter; GetString
        /// throws on a NULL column instead of returning null, so each of these text columns must
        /// hold a value.
        /// </summary>
        private PaymentDeviceUser GetDeviceFromResult(DbDataReader reader)
        {
            return new PaymentDeviceUser
            {
                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                Name = reader.GetString(reader.GetOrdinal("Name")),
                DevicePassword = reader.GetString(reader.GetOrdinal("DevicePassword")),
                DeviceUserName = reader.GetString(reader.GetOrdinal("DeviceUserName")),
                Address = reader.GetString(reader.GetOrdinal("Address")),

            };
        }

        /// <summary>
        /// Packs only Name and DevicePassword under their column names; Id, DeviceUserName and
        /// Address are left out.
        /// </summary>
        private static ContentValues GetContentValues(PaymentDeviceUser paymentDeviceUser)
        {
            var values = new ContentValues();
            values.Put("Name", paymentDeviceUser.Name);
            values.Put("DevicePassword", paymentDeviceUser.DevicePassword);


            return values;
        }

    }
}
