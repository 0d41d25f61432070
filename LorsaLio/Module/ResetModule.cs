/*
 * Empties MySQL tables with TRUNCATE over a new connection. Both public methods run the same
 * statement.
 */
using System.Linq;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Module
{
    public static class ResetModule
    {
        public static void ClearMobileDatabase(string tableName)
        {
            var connection = new MySqlConnection(Constants.MySqlConnection);

            connection.Open();
            new MySqlCommand("TRUNCATE " + QuoteTableName(tableName), connection).ExecuteNonQuery();
            connection.Close();
        }

        public static void TruncateTable(string tableName)
        {
            var connection = new MySqlConnection(Constants.MySqlConnection);

            connection.Open();
            new MySqlCommand("TRUNCATE " + QuoteTableName(tableName), connection).ExecuteNonQuery();
            connection.Close();
        }

        /// <summary>
        /// Wraps each dot-separated part in backticks and doubles any backtick inside it, so
        /// db.my`t becomes `db`.`my``t`. A null or empty name yields ``.
        /// </summary>
        private static string QuoteTableName(string tableName)
        {
            var parts = (tableName ?? string.Empty).Split('.');
            return string.Join(".", parts.Select(part => "`" + part.Replace("`", "``") + "`"));
        }
    }
}
