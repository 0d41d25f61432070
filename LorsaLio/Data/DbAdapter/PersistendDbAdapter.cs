/*
 * Runs SQL statements that return no rows. Each statement gets its own connection, and
 * UpdateDatabase sends a fixed list of ALTER TABLE statements one after another.
 */
using IxnoNo;
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class PersistendDbAdapter
    {
        /// <summary>
        /// Returns true when the statement ran, and false on any exception.
        /// </summary>
        public static bool RawQuery(string query)
        {
            MySqlCommand cmd = new MySqlCommand(query);
            try
            {
                MySqlConnection conn = new MySqlConnection
                {
                    ConnectionString = Constants.MySqlConnection
                };
                conn.Open();
                cmd.Connection = conn;
                cmd.ExecuteNonQuery();
                cmd.Connection.Close();
                return true;
            }
            catch (Exception ex)
            {
                // When the statement throws, the connection opened above is not closed here.
                return false;
            }
        }

        /// <summary>
        /// The result of each RawQuery is ignored, so a failed statement does not stop the ones
        /// after it.
        /// </summary>
        public static void UpdateDatabase()
        {
            List<string> queries = new List<string>();
            queries.Add("ALTER TABLE storage.tbl_paymentreceipts ALTER COLUMN paymentOrdersNumber STRING");
            queries.Add("ALTER TABLE storage.tbl_paymentreceipts ALTER COLUMN bonNumber STRING");
            queries.Add("ALTER TABLE storage.tbl_paymentproducts ALTER COLUMN paymentOrderNumber STRING");
            queries.Add("ALTER TABLE storage.tbl_paymentproducts ALTER COLUMN bonNumber STRING");

            foreach (var query in queries)
            {
                RawQuery(query);
            }
        }
    }
}
