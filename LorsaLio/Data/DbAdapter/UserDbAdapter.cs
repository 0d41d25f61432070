/*
 * Stores and reads staff users in the settings.tbl_personal table through the BaseDbAdapter
 * helpers. Writes build column values from a User, with the password encrypted by CryptUtility and
 * one UserSetting column per settings entry. They pass these to the inherited insert, update or
 * raw execute calls and return 0 on any exception. Each read opens a new MySQL connection from
 * Constants.MySqlConnection, assigns it to the inherited Connection, runs a SELECT whose ?
 * placeholders are filled from an argument array, and maps rows with GetUserFromResult, returning
 * null when no row matches. Both delete methods exclude the row whose login is the administrator
 * login.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Data.DbAdapter
{

    public class UserDbAdapter : BaseDbAdapter
    {
        private const string DbTableName = "settings.tbl_personal";

        public UserDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {
        }

        /// <summary>
        /// Writes only the Status column of the row whose PersonalID equals the user's Id; it
        /// returns UpdateAsync's result, or 0 on any exception.
        /// </summary>
        public async Task<long> UpdateStatus(User toUpdate)
        {
            try
            {
                var values = GetUpdateContentValues(toUpdate.Status);
                const string whereClause = "PersonalID=?";
                var whereArgs = new[] { toUpdate.Id.ToString() };

                return await UpdateAsync(DbTableName, values, whereClause, whereArgs);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Inserts the full row with aktiv forced to true, returning InsertAsync's result or 0 on
        /// any exception.
        /// </summary>
        public async Task<long> InsertUser(User toInsert)
        {
            try
            {
                var values = GetContentValuesFromUser(toInsert);

                return await InsertAsync(DbTableName, values);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> UpdateUser(User toUpdate)
        {
            try
            {
                var values = GetContentValuesFromUser(toUpdate);
                // GetContentValuesFromUser always puts aktiv as true, so removing it keeps an
                // update from reactivating a user whose row has aktiv off.
                values.GetContentValues().Remove("aktiv");
                const string whereClause = "PersonalID=?";
                var whereArgs = new[] { toUpdate.Id.ToString() };

                return await UpdateAsync(DbTableName, values, whereClause, whereArgs);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds the full column set for a user. Settings map to columns UserSetting1 to
        /// UserSettingN, with N = Constants.UserSettingsArrayLength and column i taking Settings[i
        /// - 1]. With N = 3, UserSetting1 gets Settings[0] and UserSetting3 gets Settings[2]. Any
        /// exception, such as a Settings list shorter than N, is swallowed, and the values put up
        /// to that point are returned.
        /// </summary>
        private static ContentValues GetContentValuesFromUser(User toInsert)
        {
            var values = new ContentValues();
            try
            {
                const string personalIdColumn = "PersonalID";
                const string userNameColumn = "UserName";
                const string loginColumn = "Login";
                const string passwordColumn = "Password";
                const string discountColumn = "Discount";
                const string userSettingsColumn = "UserSetting";
                const string statusColumn = "Status";
                const string aktivColumn = "aktiv";
                const string magneticKeyColumn = "MagneticKey";

                values.Put(personalIdColumn, toInsert.Id);
                values.Put(userNameColumn, toInsert.Name);
                values.Put(loginColumn, toInsert.Login);
                // Stored encrypted. GetUserByPassword encrypts its input the same way before
                // comparing, so its lookups match only if the same text always encrypts to the
                // same result.
                var encoded = CryptUtility.EncryptText(toInsert.Password);
                values.Put(passwordColumn, encoded);
                values.Put(discountColumn, toInsert.Discount);

                for (var i = 1; i <= Constants.UserSettingsArrayLength; i++)
                {
                    values.Put(userSettingsColumn + i.ToString(), toInsert.Settings[i - 1]);
                }

                values.Put(statusColumn, toInsert.Status);
                values.Put(aktivColumn, true);
                values.Put(magneticKeyColumn, toInsert.MagneticKey);
            }
            catch (Exception)
            {
            }
            return values;
        }

        /// <summary>
        /// Holds only Status, so UpdateStatus leaves every other column as it was.
        /// </summary>
        private static ContentValues GetUpdateContentValues(int status)
        {
            var values = new ContentValues();
            const string statusColumn = "Status";
            values.Put(statusColumn, status);
            return values;
        }

        public async Task<List<User>> GetAllUsers()
        {
            var userList = new List<User>();

            // The using block disposes this connection when the query is done; until then, the
            // inherited Connection member holds it.
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                // Rows come back in ascending PersonalID order.
                const string query = "SELECT * FROM " + DbTableName + " order by PersonalID asc";
                using (var command = RawQueryCommand(query, null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader != null) while (await reader.ReadAsync())
                    {
                       var user = GetUserFromResult(reader);
                       if (user != null) userList.Add(user);
                    }
                } 

            }
            return userList;
        }

        public async Task<User> GetUserByPassword(string userPassword)
        {
            // The input is encrypted first because the table holds the encrypted form; only the
            // first matching row is returned.
            userPassword = CryptUtility.EncryptText(userPassword);
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                const string query = "SELECT * FROM "+ DbTableName +" where Password=?";
                using (var command = RawQueryCommand(query, new[] { userPassword ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetUserFromResult(reader);
                }
            }
        }

        public async Task<User> GetUserByMagneticKey(string key)
        {
            var query = "SELECT * FROM "+DbTableName+" WHERE MagneticKey=?";
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                
                // A null key is sent as an empty string, so the query looks for rows whose
                // MagneticKey is empty.
                using (var command = RawQueryCommand(query, new[] { key ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetUserFromResult(reader);
                }
            }
        }

        public async Task<User> GetUserByName(string userName)
        {
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                const string query = "SELECT * FROM " + DbTableName + " where UserName=?";
                using (var command = RawQueryCommand(query, new[] { userName ?? "" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetUserFromResult(reader);
                }
            }
        }

        public async Task<User> GetUserByLogin(string userLogin)
        {
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                const string query = "SELECT * FROM " + DbTableName + " where Login=?";
                // Unlike the other lookups, the login is passed without a fallback for null.
                using (var command = RawQueryCommand(query, new[] { userLogin }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetUserFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Removes every user except the administrator login. It returns 1 whenever the statement
        /// runs without an exception, whatever number of rows it removed, and 0 otherwise.
        /// </summary>
        public async Task<long> DeleteAllUsers()
        {
            try
            {
                await ExecuteRawAsync("Delete from "+ DbTableName +" where Login != ? ", new[] { Constants.AdministratorLogin });

                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<User> GetUserById(int userId)
        {
            using (Connection = new MySql.Data.MySqlClient.MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }
                const string query = "SELECT * FROM " + DbTableName + " where PersonalID=?";
                using (var command = RawQueryCommand(query, new[] { userId.ToString() }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetUserFromResult(reader);
                }
            }

        }

        /// <summary>
        /// The Login condition means the administrator row is never deleted, even when its Id is
        /// passed. The result is 1 on success and 0 on an exception, as in DeleteAllUsers.
        /// </summary>
        public async Task<long> DeleteAsyncUser(User user)
        {
            try
            {
                await ExecuteRawAsync("Delete from " + DbTableName + " where PersonalID=? and Login != ? ",
                    new[] { user.Id.ToString(), Constants.AdministratorLogin });
                return 1;
            }
            catch (Exception)
            {
                 return 0;
            }
        }

        /// <summary>
        /// Maps the current reader row to a User by column name. Password holds the stored
        /// encrypted text, and aktiv and each UserSetting column count as true when nonzero.
        /// Settings are appended from UserSetting1 upward, so Settings[i - 1] holds column i,
        /// matching GetContentValuesFromUser.
        /// </summary>
        private static User GetUserFromResult(DbDataReader reader)
        {
            const string personalId = "PersonalID";
            const string username = "UserName";
            const string login = "Login";
            const string password = "Password";
            const string discount = "Discount";
            const string userSettingsColumn = "UserSetting";
            const string status = "Status";
            const string keyAktiv = "aktiv";
            const string magneticKey = "MagneticKey";

            var toReturn = new User
            {
                Id = reader.GetInt32(reader.GetOrdinal(personalId)),
                Name = reader.GetString(reader.GetOrdinal(username)),
                Login = reader.GetString(reader.GetOrdinal(login)),
                Password = reader.GetString(reader.GetOrdinal(password)),
                Discount = reader.GetFloat(reader.GetOrdinal(discount)),
                Status = reader.GetInt32(reader.GetOrdinal(status)),
                Active = reader.GetInt32(reader.GetOrdinal(keyAktiv)) != 0,
                MagneticKey = reader.GetString(reader.GetOrdinal(magneticKey))
            };

            for (var i = 1; i <= Constants.UserSettingsArrayLength; i++)
            {
                toReturn.Settings.Add(reader.GetInt32(reader.GetOrdinal(userSettingsColumn + i.ToString())) != 0);
            }
            return toReturn;
        }
    }
}
