/*
 * Reads and writes user rows in the settings.tbl_personal MySQL table. Writes build a
 * ContentValues column map and pass it to the base class's InsertAsync, UpdateAsync or
 * ExecuteRawAsync, turning any exception into a 0 result. Reads open a new MySqlConnection from
 * Constants.MySqlConnection, assign it to the inherited Connection property, run a query with ?
 * placeholders and map rows through GetUserFromResult. Passwords go through
 * CryptUtility.EncryptText before being stored or compared, and the UserSetting1..N columns map to
 * the Settings list by position. Both delete methods leave rows with the administrator login in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxnoNo;
using GarnoFen.Utility;
using MySql.Data.MySqlClient;

namespace GarnoFen.Data.DbAdapter
{
  public class UserDbAdapter : BaseDbAdapter
  {
    #region Construction

    private const string DbTableName = "settings.tbl_personal";

    public UserDbAdapter(string connectionString) : base(connectionString, DbTableName)
    {
    }

    #endregion construction

    #region Methods

    /// <summary>
    /// Writes only the Status column for the row whose PersonalID matches; it returns the base
    /// update result, or 0 if anything throws.
    /// </summary>
    public async Task<long> UpdateStatus(User toUpdate)
    {
      try
      {
        var contentValues = GetUpdateContentValues(toUpdate.Status);

        return await UpdateAsync(DbTableName, contentValues, "PersonalID=?", new[] { toUpdate.Id.ToString() });
      }
      catch (Exception)
      {

        return 0;
      }
    }

    /// <summary>
    /// Inserts every mapped column with aktiv set to true, and returns 0 if building the values or
    /// the insert throws.
    /// </summary>
    public async Task<long> InsertUser(User toInsert)
    {
      try
      {
        var contentValues = GetContentValuesFromUser(toInsert);

        return await InsertAsync(DbTableName, contentValues);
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
        var contentValues = GetContentValuesFromUser(toUpdate);
        // aktiv is removed so an update does not change whether the user is active; only an insert
        // sets it.
        contentValues.GetContentValues().Remove("aktiv");

        return await UpdateAsync(DbTableName, contentValues, "PersonalID=?", new[] { toUpdate.Id.ToString() });
      }
      catch (Exception)
      {

        return 0;
      }
    }

    /// <summary>
    /// Settings must hold at least UserSettingsArrayLength entries: Settings[0] goes to
    /// UserSetting1, Settings[1] to UserSetting2, and so on. A shorter list throws, and the public
    /// callers turn that into 0.
    /// </summary>
    private static ContentValues GetContentValuesFromUser(User toInsert)
    {
      var contentValues = new ContentValues();

      try
      {
        contentValues.Put("PersonalID", toInsert.Id);
        contentValues.Put("UserName", toInsert.Name);
        contentValues.Put("Login", toInsert.Login);
        // Stored encrypted; GetUserByPassword encrypts its input the same way, so the comparison
        // is between encrypted forms.
        contentValues.Put("Password", CryptUtility.EncryptText(toInsert.Password));
        contentValues.Put("Discount", toInsert.Discount);

        for (var i = 1; i <= Constants.UserSettingsArrayLength; i++)
        {
          contentValues.Put("UserSetting" + i, toInsert.Settings[i - 1]);
        }

        contentValues.Put("Status", toInsert.Status);
        contentValues.Put("aktiv", true);
        contentValues.Put("MagneticKey", toInsert.MagneticKey);
      }
      catch (Exception)
      {
        throw;
      }

      return contentValues;
    }

    private static ContentValues GetUpdateContentValues(int status)
    {
      var contentValues = new ContentValues();

      contentValues.Put("Status", status);

      return contentValues;
    }

    public async Task<List<User>> GetAllUsers()
    {
      var userList = new List<User>();

      // Each read opens its own connection from Constants.MySqlConnection, not from the string
      // passed to the constructor, and the using block disposes it when the read ends.
      using (Connection = new MySqlConnection(Constants.MySqlConnection))
      {
        if (Connection.State == System.Data.ConnectionState.Closed)
        {
          Connection.Open();
        }
        using (var command = RawQueryCommand("SELECT * FROM " + DbTableName + " order by PersonalID asc", null))
        {
          var reader = await command.ExecuteReaderAsync();

          if (reader == null)
          {
            return userList;
          }

          while (await reader.ReadAsync())
          {
            var user = GetUserFromResult(reader);

            if (user != null)
            {
              userList.Add(user);
            }
          }
        }
      }

      return userList;
    }

    /// <summary>
    /// A match is found only when encrypting the same text yields the same stored value; the first
    /// matching row is returned, and a null input is searched as an empty string.
    /// </summary>
    public async Task<User> GetUserByPassword(string userPassword)
    {
      userPassword = CryptUtility.EncryptText(userPassword);

      using (Connection = new MySqlConnection(Constants.MySqlConnection))
      {
        if (Connection.State == System.Data.ConnectionState.Closed)
        {
          Connection.Open();
        }
        using (var command = RawQueryCommand("SELECT * FROM "
            + DbTableName + " where Password=?", new string[] { userPassword ?? "" }))
        {
          var reader = await command.ExecuteReaderAsync();

          if (reader == null
              || !await reader.ReadAsync())
          {
            return null;
          }

          return GetUserFromResult(reader);
        }
      }
    }

    public async Task<User> GetUserByMagneticKey(string key)
    {
      var query = "SELECT * FROM " + DbTableName + " WHERE MagneticKey=?";

      using (Connection = new MySqlConnection(Constants.MySqlConnection))
      {
        if (Connection.State == System.Data.ConnectionState.Closed)
        {
          Connection.Open();
        }
        using (var command = RawQueryCommand(query, new string[] { key ?? "" }))
        {
          var reader = await command.ExecuteReaderAsync();

          if (reader == null
              || !await reader.ReadAsync())
          {
            return null;
          }

          return GetUserFromResult(reader);
        }
      }
    }

    public async Task<User> GetUserByName(string userName)
    {
      using (Connection = new MySqlConnection(Constants.MySqlConnection))
      {
        if (Connection.State == System.Data.ConnectionState.Closed)
        {
          Connection.Open();
        }
        using (var command = RawQueryCommand("SELECT * FROM " + DbTableName
            + " where UserName=?", new string[] { userName ?? "" }))
        {
          var reader = await command.ExecuteReaderAsync();

          if (reader == null
              || !await reader.ReadAsync())
          {
            return null;
          }

          return GetUserFromResult(reader);
        }
      }
    }

    public async Task<User> GetUserByLogin(string userLogin)
    {
      using (Connection = new MySqlConnection(Constants.MySqlConnection))
      {
        if (Connection.State == System.Data.ConnectionState.Closed)
        {
          Connection.Open();
        }
        using (var command = RawQueryCommand("SELECT * FROM " + DbTableName
            + " where Login=?", new[] { userLogin }))
        {
          var reader = await command.ExecuteReaderAsync();

          if (reader == null
              || !await reader.ReadAsync())
          {
            return null;
          }

          return GetUserFromResult(reader);
        }
      }
    }

    /// <summary>
    /// Deletes every user whose Login differs from the administrator login; returns 1 when the call
    /// completes, however many rows were removed, and 0 if it throws.
    /// </summary>
    public async Task<long> DeleteAllUsers()
    {
      try
      {
        await ExecuteRawAsync("Delete from " + DbTableName + " where "
                              + "Login != ? ", new[] { Constants.AdministratorLogin });

        return 1;
      }
      catch (Exception)
      {

        return 0;
      }
    }

    public async Task<User> GetUserById(int userId)
    {
      using (Connection = new MySqlConnection(Constants.MySqlConnection))
      {
        if (Connection.State == System.Data.ConnectionState.Closed)
        {
          Connection.Open();
        }
        using (var command = RawQueryCommand("SELECT * FROM " + DbTableName
            + " where PersonalID=?", new[] { "" + userId }))
        {
          var reader = await command.ExecuteReaderAsync();

          if (reader == null
              || !await reader.ReadAsync())
          {
            return null;
          }

          return GetUserFromResult(reader);
        }
      }
    }

    /// <summary>
    /// Deletes the row with this id unless it has the administrator login, in which case nothing is
    /// removed but 1 is still returned.
    /// </summary>
    public async Task<long> DeleteAsyncUser(User user)
    {
      try
      {
        await ExecuteRawAsync("Delete from " + DbTableName + " where "
                              + "PersonalID=? and Login != ? ", new[] { "" + user.Id, Constants.AdministratorLogin });

        return 1;
      }
      catch (Exception)
      {

        return 0;
      }
    }

    /// <summary>
    /// Password comes back as stored, so it is the encrypted form. Columns are read by name with
    /// typed getters, so a NULL in any of them throws. aktiv and each UserSetting column are
    /// integers where any nonzero value means true, and settings are appended to whatever list a
    /// new User starts with.
    /// </summary>
    private static User GetUserFromResult(System.Data.Common.DbDataReader reader)
    {
      var result = new User
      {
        Id = reader.GetInt32(reader.GetOrdinal("PersonalID")),
        Name = reader.GetString(reader.GetOrdinal("UserName")),
        Login = reader.GetString(reader.GetOrdinal("Login")),
        Password = reader.GetString(reader.GetOrdinal("Password")),
        Discount = reader.GetFloat(reader.GetOrdinal("Discount")),
        Status = reader.GetInt32(reader.GetOrdinal("Status")),
        Active = reader.GetInt32(reader.GetOrdinal("aktiv")) != 0,
        MagneticKey = reader.GetString(reader.GetOrdinal("MagneticKey"))
      };

      for (var i = 1; i <= Constants.UserSettingsArrayLength; i++)
      {
        result.Settings.Add(reader.GetInt32(reader.GetOrdinal("UserSetting" + i)) != 0);
      }

      return result;
    }

    #endregion methods
  }
}
