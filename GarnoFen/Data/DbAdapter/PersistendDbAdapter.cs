/*
 * Runs schema-changing SQL against the MySQL database: UpdateDatabase passes a fixed list of ALTER
 * statements one at a time to RawQuery, which opens its own connection for each one and reports
 * success as a bool.
 */
using System;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
    public class PersistendDbAdapter
    {
        public PersistendDbAdapter()
        {
        }

        /// <summary>
        /// Returns true only when opening the connection and executing the statement both succeed;
        /// any exception yields false instead of propagating.
        /// </summary>
        public static bool RawQuery(string query)
        {
            MySqlCommand command = new MySqlCommand(query);
            try
            {
                MySqlConnection dt = new MySqlConnection() { ConnectionString = IxnoNo.Constants.MySqlConnection };
                dt.Open();

                command.Connection = dt;
                command.ExecuteNonQuery();
                command.Connection.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void UpdateDatabase()
        {

            string[] rawQueries = new string[] {
                "ALTER TABLE storage.tbl_paymentreceipts ALTER COLUMN paymentOrdersNumber STRING",
                "ALTER TABLE storage.tbl_paymentreceipts ALTER COLUMN bonNumber STRING",
                "ALTER TABLE storage.tbl_paymentproducts ALTER COLUMN paymentOrderNumber STRING",
                "ALTER TABLE storage.tbl_paymentproducts ALTER COLUMN bonNumber STRING" };
            // Results are ignored, so a failing statement does not stop the later ones.
            for (int i = 0; i < rawQueries.Length; i++)
            {
                RawQuery(rawQueries[i]);
            }
        }
    }
}
