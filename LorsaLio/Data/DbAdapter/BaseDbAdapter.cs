/*
 * Wraps MySQL access for table adapters. Subclasses pass a connection string and table name, then
 * use these helpers to count rows, run raw SQL, and build INSERT, multi-row INSERT, upsert, UPDATE
 * and DELETE statements from ContentValues maps. Most methods create a fresh MySqlConnection,
 * store it in the shared Connection property inside a using block, open it, and dispose it when
 * the call ends. RawQueryCommand and RawQueryAsync open nothing themselves; they bind their
 * command to whatever Connection currently holds, so a caller assigns and opens Connection first,
 * as GetRowCount does. Values travel as ? placeholders, filled in the order parameters are added.
 * The Get...ValueByName readers turn unreadable column values into 0, false or empty defaults.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IxnoNo;

namespace LorsaLio.Data.DbAdapter
{
    /// <summary>
    /// Base class for the table adapters. It holds the connection string and table name and exposes
    /// the shared Connection that the query helpers bind to.
    /// </summary>
    public class BaseDbAdapter : IDisposable
    {
        /// <summary>
        /// A new connection is created from this string on every call. It is private, so subclasses
        /// that build their own connections keep their own copy.
        /// </summary>
        private string ConnectionString { get; set; }

        /// <summary>
        /// Only GetRowCount reads this; the insert, update and delete helpers take the table name
        /// as an argument instead.
        /// </summary>
        private string DbTableName { get; set; }

        /// <summary>
        /// Most methods reassign this inside a using block, so after they return it holds a
        /// disposed connection. RawQueryCommand and RawQueryAsync read it as it is.
        /// </summary>
        public MySqlConnection Connection { get; set; }

        //============================

        public BaseDbAdapter(string connectionString, string dbTableName)
        {
            ConnectionString = connectionString;
            DbTableName = dbTableName;
        }

        /// <summary>
        /// The null-conditional calls let Dispose run even when no method has ever assigned
        /// Connection.
        /// </summary>
        public void Dispose()
        {
            Connection?.Close();
            Connection?.Dispose();
        }

        /// <summary>
        /// Returns Constants.NoFindIndex both when the query yields no row and when any exception
        /// is thrown, because the catch falls through to return count unchanged.
        /// </summary>
        public virtual async Task<int> GetRowCount()
        {
            // retrieve number of rows in the db table
            int count = Constants.NoFindIndex;

            try
            {
                string sqlstmt = "SELECT COUNT(*) AS COUNT FROM " + DbTableName;

                // Connection must be assigned and opened before RawQueryCommand, because the
                // command captures Connection when it is built.
                using (Connection = new MySqlConnection(ConnectionString))
                {
                    if (Connection.State == ConnectionState.Closed)
                    {
                        Connection.Open();
                    }

                    using (MySqlCommand command = RawQueryCommand(sqlstmt,null))
                    {
                        DbDataReader? sqlQuery =
                            await command.ExecuteReaderAsync();

                        if (sqlQuery == null || !await sqlQuery.ReadAsync())
                        {
                            return Constants.NoFindIndex;
                        }

                        // Reads the result through the COUNT alias set in the SELECT.
                        return sqlQuery.GetInt32(sqlQuery.GetOrdinal("COUNT"));
                    }
                }
            }
            catch (Exception)
            {
            }

            return count;
        }

        /// <summary>
        /// Runs a statement that returns no rows and returns the affected-row count the server
        /// reports. Each string in parameters fills the next ? placeholder in order.
        /// </summary>
        public async Task<int> ExecuteRawAsync(string query, params string[] parameters)
        {
            using (Connection = new MySqlConnection(ConnectionString))
            {
                // A newly created connection is always Closed, so this branch always opens it.
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                MySqlCommand command = new MySqlCommand()
                {
                    CommandType = CommandType.Text, CommandText = query
                };

                using (command)
                {
                    // A null or empty parameters array leaves the command without parameters, so
                    // the query must then contain no ? placeholders.
                    if (parameters != null && parameters.Length > 0)
                    {
                        foreach (string par in parameters)
                        {
                            command.Parameters.AddWithValue("", par);
                        }
                    }

                    command.Connection = Connection;
                    return await command.ExecuteNonQueryAsync();
                }
            }
        }


        /// <summary>
        /// Opens no connection. It executes on the current Connection, which the caller has to have
        /// opened and keep open while reading the returned reader.
        /// </summary>
        public async Task<DbDataReader> RawQueryAsync(string query, params string[] parameters)
        {
            MySqlCommand command = new MySqlCommand()
            {
                CommandType = CommandType.Text, CommandText = query
            };

            using (command)
            {
                if (parameters != null && parameters.Length > 0)
                {
                    foreach (string par in parameters)
                    {
                        command.Parameters.AddWithValue("", par);
                    }
                }

                command.Connection = Connection;
                return await command.ExecuteReaderAsync();
            }
        }

        /// <summary>
        /// Builds a command bound to the current Connection without executing it. The caller owns
        /// and disposes the command, as the callers in these adapters do with using.
        /// </summary>
        public MySqlCommand RawQueryCommand(string query, params string[] parameters)
        {
            MySqlCommand command = new MySqlCommand()
            {
                CommandType = CommandType.Text, CommandText = query
            };

            {
                if (parameters != null && parameters.Length > 0)
                {
                    foreach (string par in parameters)
                    {
                        command.Parameters.AddWithValue("", par);
                    }
                }

                command.Connection = Connection;
                return command;
            }
        }

        /// <summary>
        /// Turns a field value into the string sent as a parameter. A bool becomes "1" or "0";
        /// double, float and decimal use the invariant culture, so 2.5 is always written 2.5 and
        /// never 2,5. Any other type uses its own ToString, and a null falls to default and throws
        /// NullReferenceException.
        /// </summary>
        private static string ToParameterString(object value)
        {
            switch (value)
            {
                case bool b: return b ? "1" : "0";
                case double d: return d.ToString(CultureInfo.InvariantCulture);
                case float f: return f.ToString(CultureInfo.InvariantCulture);
                case decimal m: return m.ToString(CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        /// <summary>
        /// Opens its own connection, not the shared Connection. It loads the whole result into a
        /// DataTable and closes the connection, so the returned table needs no open connection
        /// afterwards.
        /// </summary>
        public async Task<DataTable> RawTableAsync(string query, params string[] parameters)
        {
            MySqlCommand command = new MySqlCommand()
            {
                CommandType = CommandType.Text, CommandText = query
            };
            if (parameters != null && parameters.Length > 0)
            {
                foreach (string par in parameters)
                {
                    command.Parameters.AddWithValue("", par);
                }
            }

            MySqlConnection con = new MySqlConnection(ConnectionString);
            command.Connection = con;

            if (command.Connection.State == ConnectionState.Closed)
            {
                await con.OpenAsync();
            }

            DataTable dt = new DataTable();
            // DataTable.Load reads the reader to the end, which is why the connection can be
            // closed right after.
            dt.Load(await command.ExecuteReaderAsync());
            await con.CloseAsync();
            return dt;
        }

        /// <summary>
        /// Runs SQL on a local connection that the using block disposes. The shared Connection is
        /// untouched and nothing is returned.
        /// </summary>
        public void ExecSql(string sql)
        {
            using (MySqlConnection connect = new MySqlConnection(ConnectionString))
            {
                MySqlCommand command = new MySqlCommand();
                command.Connection = connect;
                command.CommandType = CommandType.Text;
                command.CommandText = sql;

                connect.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Works like ExecSql but returns the affected-row count. The connection opens
        /// synchronously and only the execution is awaited.
        /// </summary>
        public async Task<int> ExecSqlAsync(string sql)
        {
            using (MySqlConnection connect = new MySqlConnection(ConnectionString))
            {
                MySqlCommand command = new MySqlCommand();
                command.Connection = connect;
                command.CommandType = CommandType.Text;
                command.CommandText = sql;

                connect.Open();
                return await command.ExecuteNonQueryAsync();
            }
        }

        //Inserts a hashtable of column names and their values in a table which name is passed to the method
        protected async Task<long> InsertAsync(string tableName, ContentValues contentValues)
        {
            // Builds the column list from the keys. Keys Catname and Mode give " Catname, Mode,"
            // and the Substring drops the trailing comma. An empty ContentValues makes
            // Substring(0, -1) throw ArgumentOutOfRangeException, so at least one column is
            // required.
            string columnsString = contentValues.KeySet().Cast<string>()
                .Aggregate("", (current, key) => current + " " + key + ",");
            columnsString = columnsString.Substring(0, columnsString.Length - 1);

            using (Connection = new MySqlConnection(ConnectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (MySqlCommand command = new MySqlCommand())
                {
                    string valuesString = string.Empty;

                    // Adds one ? and one parameter per value, pairing the n-th value with the n-th
                    // key by position. Values go to the parameter as their own objects, not
                    // through ToParameterString.
                    foreach (object value in contentValues.KeyValues())
                    {
                        valuesString += " ?,";
                        command.Parameters.AddWithValue("", value);
                    }

                    valuesString = valuesString.Substring(0, valuesString.Length - 1);

                    // The table name is lowercased; the column names are not.
                    StringBuilder insertString =
                        new StringBuilder("INSERT INTO " + tableName.ToLower() + "(" + columnsString + ") VALUES ( " +
                                          valuesString + " )");
                    command.CommandType = CommandType.Text;
                    command.CommandText = insertString.ToString();
                    command.Connection = Connection;
                    return await command.ExecuteNonQueryAsync() == 0 ? 0L : command.LastInsertedId;
                }
            }
        }

        /// <summary>
        /// Inserts all rows in one multi-row INSERT with no ON DUPLICATE KEY clause, so a duplicate
        /// key makes the server reject the statement. Returns the affected-row count.
        /// </summary>
        protected async Task<int> InsertManyNoOverrideAsync(string tableName, List<ContentValues> cValues)
        {
            // The column list comes from the first row only, so every row must have the same keys
            // in the same order. An empty list makes cValues[0] throw ArgumentOutOfRangeException.
            string columnsString = cValues[0].KeySet().Cast<string>()
                .Aggregate("", (current, key) => current + " " + key + ",");
            columnsString = columnsString.Substring(0, columnsString.Length - 1);

            StringBuilder sqlStatement = new StringBuilder("INSERT INTO " + tableName.ToLower() + "(" + columnsString +
                                                           ") VALUES ");

            List<string> sValues = new List<string>();
            List<string> parameterValues = new List<string>();

            foreach (ContentValues value in cValues)
            {
                string valuesString = string.Empty;

                Hashtable contentValuesHash = value.GetContentValues();

                // Each value is converted with ToParameterString and queued in parameterValues,
                // while the row gains one ? per column. Two rows of two columns give "( ?, ?),( ?,
                // ?)" and four parameters in row order.
                valuesString = value.KeySet().Cast<string>()
                    .Select(key => ToParameterString(contentValuesHash[key]))
                    .Aggregate(valuesString, (current, valueField) =>
                    {
                        parameterValues.Add(valueField);
                        return current + " ?,";
                    });

                valuesString = valuesString.Substring(0, valuesString.Length - 1);

                sValues.Add("(" + valuesString + ")");
            }

            sqlStatement.Append(string.Join(",", sValues));
            sqlStatement.Append(";");
            using (Connection = new MySqlConnection(ConnectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                MySqlCommand command = new MySqlCommand()
                {
                    CommandType = CommandType.Text, CommandText = sqlStatement.ToString()
                };

                using (command)
                {
                    // Parameters are added in the same row-then-column order in which the
                    // placeholders were written.
                    foreach (string par in parameterValues)
                    {
                        command.Parameters.AddWithValue("", par);
                    }

                    command.Connection = Connection;
                    return await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Builds the same multi-row INSERT as InsertManyNoOverrideAsync, but rows whose unique or
        /// primary key already exists are updated with the new values instead of failing.
        /// </summary>
        public async Task<int> InsertManyAsync(string tableName, List<ContentValues> cValues)
        {
            string columnsString = "";
            string pairsString = "";
            foreach (string key in cValues[0].KeySet())
            {
                columnsString = columnsString + " " + key + ",";
                // Builds the update list alongside the columns. Keys a and b give " a=VALUES(a),
                // b=VALUES(b), " and the Substring below cuts the trailing ", ".
                pairsString = pairsString + " " + key + "=VALUES(" + key + "), ";
            }

            columnsString = columnsString.Substring(0, columnsString.Length - 1);
            pairsString = pairsString.Substring(0, pairsString.Length - 2);
            StringBuilder sqlStatement =
                new StringBuilder("INSERT INTO " + tableName.ToLower() + "(" + columnsString + ") VALUES ");

            List<string> sValues = new List<string>();
            List<string> parameterValues = new List<string>();

            foreach (ContentValues value in cValues)
            {
                string valuesString = string.Empty;

                Hashtable contentValuesHash = value.GetContentValues();

                valuesString = value.KeySet().Cast<string>()
                    .Select(key => ToParameterString(contentValuesHash[key]))
                    .Aggregate(valuesString, (current, fieldValue) =>
                    {
                        parameterValues.Add(fieldValue);
                        return current + " ?,";
                    });

                valuesString = valuesString.Substring(0, valuesString.Length - 1);
                sValues.Add("(" + valuesString + ")");
            }

            sqlStatement.Append(string.Join(",", sValues));
            // VALUES(col) refers to the value the row would have inserted, so each colliding row
            // takes every listed column from the new data.
            sqlStatement.Append(" ON DUPLICATE KEY UPDATE " + pairsString);
            sqlStatement.Append(";");
            using (Connection = new MySqlConnection(ConnectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                MySqlCommand command = new MySqlCommand()
                {
                    CommandType = CommandType.Text, CommandText = sqlStatement.ToString()
                };

                using (command)
                {
                    foreach (string par in parameterValues)
                    {
                        command.Parameters.AddWithValue("", par);
                    }

                    command.Connection = Connection;
                    return await command.ExecuteNonQueryAsync();
                }
            }
        }

        //Updates the values of all columns provided through a hashtable
        //Pass the table name, a where clause and its parameter values as arguments
        public async Task<int> UpdateAsync(string tableName, ContentValues contentValues, string whereString = null,
            params string[] parameterValues)
        {
            // Builds the SET list: keys a and b give " a = ? , b = ? ," and the last comma is cut.
            // As in InsertAsync, an empty ContentValues throws in Substring.
            string variablesString = contentValues.KeySet().Cast<string>()
                .Aggregate("", (current, key) => current + " " + key + " = ? ,");
            variablesString = variablesString.Substring(0, variablesString.Length - 1);

            // WHERE 1=1 lets an optional condition be appended with AND. With no condition, every
            // row in the table is updated.
            StringBuilder updateString = new StringBuilder("UPDATE " + tableName.ToLower() + " SET " +
                                                           variablesString + " WHERE 1=1");
            // whereString is appended only when parameterValues is also non-null, so a condition
            // passed with a null array is dropped.
            if (whereString != null && parameterValues != null)
            {
                updateString.Append(" AND " + whereString);
            }

            using (Connection = new MySqlConnection(ConnectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                MySqlCommand command = new MySqlCommand()
                {
                    CommandType = CommandType.Text, CommandText = updateString.ToString()
                };

                // The SET values are added before the where parameters, matching the order of the
                // ? marks in the statement.
                foreach (object value in contentValues.KeyValues())
                {
                    command.Parameters.AddWithValue("", value);
                }

                if (parameterValues != null && parameterValues.Length > 0)
                {
                    foreach (string par in parameterValues)
                    {
                        command.Parameters.AddWithValue("", par);
                    }
                }

                command.Connection = Connection;
                return await command.ExecuteNonQueryAsync();
            }
        }

        // delete a table row with rowid as parameter
        public async Task<int> DeleteAsync(string tableName, string whereString = null, params string[] parameterValuesArray)
        {
            // Uses the same 1=1 pattern as UpdateAsync. With a null whereString or a null
            // parameter array, the statement deletes every row, which DeleteAllCategories relies
            // on.
            string strStmt = " DELETE FROM " + tableName.ToLower() + " WHERE 1=1 ";
            if (whereString != null && parameterValuesArray != null)
            {
                strStmt = strStmt + " AND " + whereString;
            }

            using (Connection = new MySqlConnection(ConnectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                MySqlCommand command = new MySqlCommand()
                {
                    CommandType = CommandType.Text, CommandText = strStmt
                };

                command.Connection = Connection;
                using (command)
                {
                    if (parameterValuesArray != null && parameterValuesArray.Length > 0)
                    {
                        foreach (string par in parameterValuesArray)
                        {
                            command.Parameters.AddWithValue("", par);
                        }
                    }

                    return await command.ExecuteNonQueryAsync();
                }
            }
        }

        // delete a table row with rowid as parameter
        public async Task<int> DeleteByIdAsync(string tableName, string condition)
        {
            // The condition is placed verbatim after WHERE with no parameters bound, so it must be
            // a complete SQL condition, including any literal values.
            string deleteString = "DELETE FROM " + tableName.ToLower() + " WHERE " + condition;

            using (Connection = new MySqlConnection(ConnectionString))
            {
                if (Connection.State == ConnectionState.Closed)
                {
                    Connection.Open();
                }

                MySqlCommand command = new MySqlCommand()
                {
                    CommandType = CommandType.Text, CommandText = deleteString
                };

                command.Connection = Connection;

                using (command)
                {
                    return await command.ExecuteNonQueryAsync();
                }
            }
        }

        //Helper methods for common crusor retrievals
        //Avoids cast exceptions and empty value exceptions by always returning a valid value
        public int GetIntValueByName(IDataRecord reader, string fieldName)
        {
            try
            {
                // A DBNull converts to an empty string and a missing column throws, so both end in
                // the catch and give 0. For example, "42" parses to 42, while "" or "4.2" give 0.
                return int.Parse(reader[fieldName].ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public byte GetByteValueByName(IDataRecord reader, string fieldName)
        {
            try
            {
                // Values outside 0 to 255 fail to parse and give 0, as do empty or non-numeric
                // ones.
                return byte.Parse(reader[fieldName].ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public float GetFloatValueByName(IDataRecord reader, string fieldName)
        {
            try
            {
                // Parses with the current culture's number format.
                return float.Parse(reader[fieldName].ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public string GetStringValueByName(IDataRecord reader, string fieldName)
        {
            try
            {
                // Trims surrounding whitespace; a DBNull comes back as an empty string.
                return reader[fieldName].ToString().Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public long GetLongValueByName(IDataRecord reader, string fieldName)
        {
            try
            {
                return long.Parse(reader[fieldName].ToString());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public bool GetBooleanValueByName(IDataRecord reader, string fieldName)
        {
            try
            {
                // Only "1" or "true", in any letter case and after trimming, count as true. "0",
                // "yes", empty strings and DBNull all give false.
                string result = reader[fieldName].ToString();
                if (result.Trim().ToLower().Equals("1"))
                {
                    return true;
                }

                if (result.Trim().ToLower().Equals("true"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        public byte[] GetByteArrayValueByName(IDataRecord reader, string fieldName, string spitter)
        {
            // Dots become commas before the split on the first character of spitter, so with ","
            // the text "1.2,3" yields bytes 1, 2 and 3. This line sits outside the try, so a
            // missing column or an empty spitter throws to the caller.
            string[] values = reader[fieldName].ToString().Replace(".", ",").Split(spitter[0]);
            List<byte> resultList = new List<byte>();
            try
            {
                // Blank parts are skipped. A part that is not a byte stops the parse, its
                // exception is swallowed, and whatever resultList holds is returned.
                resultList.AddRange(
                    values.Where(arrayValue => !string.IsNullOrWhiteSpace(arrayValue))
                        .Select(arrayValue => byte.Parse(arrayValue)));
            }
            catch (Exception)
            {
                // ignored
            }

            return resultList.ToArray();
        }
    }
}
