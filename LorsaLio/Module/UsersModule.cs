/*
 * Static gateway for user records; each database call builds its own UserDbAdapter on
 * Constants.MySqlConnection. Lookup methods pass adapter results straight through. SaveUser,
 * DeleteUser and DeleteAllUsers turn adapter counts into a bool that is true only for a positive
 * count. The array helpers build string arrays whose positions follow the source list or input
 * array, leave null where an entry is skipped, and swallow per-entry exceptions so one bad entry
 * does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class UsersModule
    {
        public static async Task<List<User>> GetAllUsers()
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetAllUsers();
        }

        public static async Task<string[]> GetAllUsersLoginStringArray()
        {
            var userList = await GetAllUsers();
            // A null user list yields an empty array.
            if (userList == null)
            {
                return new string[] { };
            }

            var _usersLoginsStringArray = new string[userList.Count];
            for (var i = 0; i < userList.Count; i++)
            {
                // An exception for a single entry is swallowed, which leaves that slot null and
                // moves on to the next entry.
                try
                {
                    var user = userList[i];
                    if (user == null)
                        continue;

                    // A null user leaves a null slot, while a user without a login gets an empty
                    // string.
                    _usersLoginsStringArray[i] = user.Login ?? "";
                }
                catch (Exception)
                {
                    //ignore errors as this is just a helper method
                }
            }

            return _usersLoginsStringArray;
        }

        public static async Task<string[]> GetUsersIdArrayFromUsersLoginArray(string[] userLoginsArray)
        {
            // Unlike the other helpers, null or empty input returns null rather than an empty
            // array.
            if(userLoginsArray == null || userLoginsArray.Length == 0)
            {
                return null;
            }

            string[] userIdStringArray = new string[userLoginsArray.Length];
            for (int i = 0; i < userLoginsArray.Length; i++)
            {
                try
                {
                    string login = userLoginsArray[i];
                    // Blank logins and logins with no matching user leave null at that index, so
                    // the output keeps the length and order of the input; each remaining login is
                    // trimmed and costs one lookup through GetUserByLogin.
                    if (login == null || login.Trim().Equals(""))
                        continue;

                    User user = await GetUserByLogin(login.Trim());
                    if(user == null)
                        continue;

                    userIdStringArray[i] = $"{user.Id}";
                }
                catch (Exception)
                {
                    //ignore errors as this is just a helper method
                }
            }

            return userIdStringArray;
        }

        public static async Task<string[]> GetAllUsersIdStringArray()
        {
            var userList = await GetAllUsers();
            if (userList == null)
            {
                return new string[] { };
            }

            var _usersLoginsStringArray = new string[userList.Count];
            for (var i = 0; i < userList.Count; i++)
            {
                try
                {
                    var user = userList[i];
                    if (user == null)
                        continue;

                    // Although the array is named for logins, this stores each user's Id as text;
                    // a null user leaves a null slot.
                    _usersLoginsStringArray[i] = $"{user.Id}";
                }
                catch (Exception)
                {
                    //ignore errors as this is just a helper method
                }
            }

            return _usersLoginsStringArray;
        }

        public static async Task<string> GetUserPasswordFromDb(string password)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            var user = await userDbAdapter.GetUserByPassword(password);
            // Returns the stored password of the user matched by the given password, or hands the
            // input back unchanged when no user matches.
            return user == null ? password : user.Password;
        }

        public static async Task<User> GetUserByPassword(string password)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetUserByPassword(password);
        }

        public static async Task<User> GetUserByMagneticKey(string key)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetUserByMagneticKey(key);
        }

        public static async Task<User> GetUserById(int userId)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetUserById(userId);
        }

        public static async Task<User> GetUserByLogin(string userLogin)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetUserByLogin(userLogin);
        }

        public static async Task<User> GetUserByName(string userName)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetUserByName(userName);
        }

        public static async Task<bool> SaveUser(User user)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            long value;

            // Whether a row with this Id exists decides between insert and update; an adapter
            // count above 0 means success.
            if (await userDbAdapter.GetUserById(user.Id) == null)
            {
                value = await userDbAdapter.InsertUser(user);
            }
            else
            {
                value = await userDbAdapter.UpdateUser(user);
            }

            return value > 0;
        }

        public static async Task<long> UpdateStatus(User user)
        {
            var adapter = new UserDbAdapter(Constants.MySqlConnection);
            // The adapter's raw count is returned without being turned into a bool.
            return await adapter.UpdateStatus(user);
        }

        public static async Task<bool> DeleteUser(User user)
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            var value = await userDbAdapter.DeleteAsyncUser(user);
            return value > 0;
        }

        public static async Task<bool> DeleteAllUsers()
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            var value = await userDbAdapter.DeleteAllUsers();
            // Returns false when no rows were deleted, which includes a table that was already
            // empty.
            return value > 0;
        }

        public static string GetCsvFromUsersList(List<User> usersList)
        {
            if (usersList == null)
            {
                return "";
            }

            for (var i = 0; i < usersList.Count; i++)
            {
                var user = usersList[i];
            }

            return "";
        }

        public static async Task<int> GetUsersCount()
        {
            UserDbAdapter userDbAdapter = new UserDbAdapter(Constants.MySqlConnection);
            return await userDbAdapter.GetRowCount();
        }
    }
}
