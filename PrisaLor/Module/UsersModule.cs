/*
 * Exposes user-management endpoints for a Nancy web app, passing storage and persistence through
 * to LorsaLio.Module.UsersModule. Most routes first find the caller's session, either with
 * SessionDispatcher.GetSession or by matching the "me" query value against
 * SessionDispatcher.Sessions, and treat the user with Id 1 as the administrator. Each route that
 * changes data returns the full user list from GetUsersDecrypted. In that list passwords are
 * blanked, and magnetic keys are also blanked when no session is found.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Policy;
using PrisaLor.Model;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    public sealed class UsersModule : Nancy.NancyModule
    {
        /// <summary>
        /// Loads every stored user and clears secret fields on the loaded objects before they are
        /// serialized, so nothing is written back to storage. Password is always emptied, while
        /// MagneticKey is kept only when the request carries a session.
        /// </summary>
        public async System.Threading.Tasks.Task<User[]> GetUsersDecrypted()
        {
            User[] users = (await LorsaLio.Module.UsersModule.GetAllUsers()
                .ConfigureAwait(true))
                .ToArray();
            var withKeys = SessionDispatcher.GetSession(this) != null;
            foreach (User user in users)
            {
                user.Password = string.Empty;
                if (!withKeys)
                    user.MagneticKey = string.Empty;
            }

            return users;
        }

        public UsersModule()
        {
            Get("/Users", _ =>
            {
                // The session id arrives in the "me" query value, and quotes and slashes are
                // removed before it is compared with SessionId. A missing "me" value makes the
                // cast yield null, and the Replace call then throws.
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                // Only a session whose user has Id 1 may open the Users view.
                if (session == null || session.SessionUser.Id != 1)
                {
                    return new Nancy.Response().StatusCode = Nancy.HttpStatusCode.BadRequest;
                }

                return View["Users"];
            });

            Get("/GetUsers", async _ => {
                var users = await GetUsersDecrypted();
                return Response.AsJson(users);
            });

            Post("/SetUserStatus", async _ =>
            {
		string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return (Nancy.Response)(new Nancy.Response().StatusCode = Nancy.HttpStatusCode.BadRequest);
                }
                // The request body is bound as a bare integer status. It is set on the cached
                // session user object, so the new status is visible to later requests through that
                // session as well as being persisted by UpdateStatus.
                var status = this.Bind<int>();
                session.SessionUser.Status = status;
                var result = await LorsaLio.Module.UsersModule.UpdateStatus(session.SessionUser);
                return Response.AsJson(result);
            });

            Post("/SavePassword", async _ =>
            {
                var session = SessionDispatcher.GetSession(this);
                if (session == null)
                {
                    return false;
                }
                var stream = new StreamReader(Request.Body);
                var body = stream.ReadToEnd();
                // The user is reloaded from storage rather than taken from the session. First
                // throws if the session user's Id is no longer stored.
                var user = (await LorsaLio.Module.UsersModule.GetAllUsers()).First(x => x.Id == session.SessionUser.Id);
                user.Password = body.Replace("\"", "");
                await LorsaLio.Module.UsersModule.SaveUser(user);
                return true;
            });

            Post("/SaveUser", async _ =>
            {
                var session = SessionDispatcher.GetSession(this);
                // Without a session, saving is allowed only while no users exist at all, which
                // lets the first user be created. With a session, only user 1 may save.
                if (session == null ? (await LorsaLio.Module.UsersModule.GetAllUsers()).Any() : session.SessionUser.Id != 1)
                {
                    return (Nancy.Response)(new Nancy.Response().StatusCode = Nancy.HttpStatusCode.BadRequest);
                }
                var result = this.Bind<User>();
                if (result.Id == 1)
                {
                    var admin = (await LorsaLio.Module.UsersModule.GetAllUsers()).First(x => x.Id == 1);
                    admin.Password = CryptUtility.DecryptText(admin.Password);
                    admin.MagneticKey = result.MagneticKey;
                    admin.Discount = result.Discount;
                    await LorsaLio.Module.UsersModule.SaveUser(admin);
                }
                else
                {
                    // Id 0 means a new user, saved from the request as it stands. For an existing
                    // Id, a blank password keeps the stored one. Otherwise the new password is
                    // encrypted and then decrypted back, so result.Password ends up holding plain
                    // text in both cases.
                    if (result.Id != 0)
                    {
                        var current = (await LorsaLio.Module.UsersModule.GetAllUsers()).First(x => x.Id == result.Id);
                        if (!string.IsNullOrWhiteSpace(result.Password))
                        {
                            current.Password = CryptUtility.EncryptText(result.Password);
                        }

                        result.Password = CryptUtility.DecryptText(current.Password);
                    }

                    await LorsaLio.Module.UsersModule.SaveUser(result);
                }
                // The check reads result.Id after SaveUser. Entry type 110 is logged only if the
                // Id is still 0, and 120 is logged otherwise.
                if (result.Id == 0)
                {
                    LogModule.SaveLog(new LogEntry()
                    {
                        Comment = "OFFICE_USERS",
                        EntryType = "110",
                        OriginalValue = result.Id.ToString(),
                        ChangedValue = result.ToString(),
                    });
                }
                else
                {
                    LogModule.SaveLog(new LogEntry()
                    {
                        Comment = "OFFICE_USERS",
                        EntryType = "120",
                        OriginalValue = result.Id.ToString(),
                        ChangedValue = result.ToString(),
                    });
                }

                var user = await GetUsersDecrypted();
                return Response.AsJson(user);
            });

            Post("/DeleteUser", async _ =>
            {
                var session = SessionDispatcher.GetSession(this);
                if (session == null || session.SessionUser.Id != 1)
                {
                    return (Nancy.Response)(new Nancy.Response().StatusCode = Nancy.HttpStatusCode.BadRequest);
                }
                var user = this.Bind<User>();
                // Deletion is skipped only when the login is "admin" and the Id is 1 together.
                // Either condition alone does not protect a user. The 130 log entry is written
                // even when nothing was deleted.
                if (!user.Login.Equals("admin") || user.Id!=1)
                {
                    await LorsaLio.Module.UsersModule.DeleteUser(user);
                }
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = "OFFICE_USERS",
                    EntryType = "130",
                    OriginalValue = user.Id.ToString(),
                    ChangedValue = user.ToString(),
                });
                var users = await GetUsersDecrypted();
                return Response.AsJson(users);
            });

            Post("/getMagneticKeyValue", _ =>
            {
                try
                {
                    using (WebClient wc = new WebClient())
                    {
                        // Asks a service on port 8005 of the calling machine's address for the
                        // key, replacing the IPv6 loopback "::1" with "localhost". The reply must
                        // be a JSON string.
                        var magneticKeyJson = wc.DownloadString("http://" + Request.UserHostAddress.Replace("::1","localhost") + ":8005/magnetic");
                        var magneticKey = JsonConvert.DeserializeObject<string>(magneticKeyJson);
                        return Response.AsJson(magneticKey);
                    }
                }
                catch (System.Exception)
                {
                    // Any failure while downloading or parsing ends with a null route result
                    // instead of an error body.
                    return null;
                }
            });
        }
    }
}
