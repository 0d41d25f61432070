/*
 * Exposes Nancy HTTP routes that configure, initialize, query and unblock a TSE device through
 * TseHttpCommunication. Each operation takes one of two paths chosen by the SwissbitTse flag: a
 * generic one returning TseStatus and a Swissbit one returning WormStatus. Most routes first look
 * up a session from the "me" query value and answer 400 when none is found; the view routes also
 * require the AccessToDeskIDs user setting. The device address is the configured TseIpAddress when
 * it is not blank, otherwise the caller's host address. After a successful initialization,
 * SaveTseSettingsAsync copies credentials and device path into
 * SessionDispatcher.SharedSession.CurrentConfig and persists them, and InitTseStatus and
 * InitSwissStatus later read those stored values back to re-initialize.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PrisaLor.Containers;
using PrisaLor.Extension;
using PrisaLor.Model;
using PrisaLor.Utility.Tse;
using LorsaLio.Module;
using IxnoNo;
using IxnoNo.Utility;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    /// <summary>
    /// Nancy module whose routes are all registered in the constructor; the static helpers above it
    /// share the stored TSE configuration with the routes and can be called from elsewhere.
    /// </summary>
    public sealed class TseModule : NancyModule
    {
        /// <summary>
        /// Runs the generic first-run call and persists the wrapper only when the returned
        /// Exception text is blank. MaxClients is not checked here, so callers that also reject
        /// MaxClients == 0 do so after the settings are already saved.
        /// </summary>
        private static async Task<TseStatus> FirstRunTseAsync(InitTse wrapper, string hostAddress)
        {
            var status = TseHttpCommunication.FirstRun(wrapper, hostAddress);
            if (!string.IsNullOrWhiteSpace(status.Exception))
            {
                return status;
            }
            await SaveTseSettingsAsync(wrapper);
            return status;
        }

        /// <summary>
        /// Swissbit counterpart of FirstRunTseAsync. Success here is judged only by a blank
        /// Exception text, while the callers reject on IsInitialized == false, so a status with no
        /// exception but IsInitialized false is saved here and then still rejected by the caller.
        /// </summary>
        private static async Task<WormStatus> FirstRunSwissbitAsync(InitTse wrapper, string hostAddress)
        {
            var status = TseHttpCommunication.FirstRunSwissbit(wrapper, hostAddress);
            if (!string.IsNullOrWhiteSpace(status.Exception))
            {
                return status;
            }
            await SaveTseSettingsAsync(wrapper);
            return status;
        }

        /// <summary>
        /// Writes each value first into the shared in-memory config and then persists it under its
        /// settings key, one awaited save at a time. If a save throws, the earlier keys are stored
        /// and the later ones are not. PIN and PUK byte arrays are turned into ASCII strings, so
        /// all four arrays must be non-null. TSE_INITIALIZED is stored as the text of
        /// true.ToString(), "True", and SWISSBIT_TSE as "True" or "False".
        /// </summary>
        public static async Task SaveTseSettingsAsync(InitTse wrapper)
        {
            SessionDispatcher.SharedSession.CurrentConfig.TsePath = wrapper.DevicePath;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_PATH", wrapper.DevicePath));
            SessionDispatcher.SharedSession.CurrentConfig.TseInitialized = true;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_INITIALIZED", true.ToString()));
            // The persisted value is read back from the config just assigned, so the in-memory and
            // stored PIN strings are the same converted text.
            SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin = Encoding.ASCII.GetString(wrapper.TimeAdminPin);
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_TIME_ADMIN_PIN", SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin));
            SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPuk = Encoding.ASCII.GetString(wrapper.TimeAdminPuk);
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_TIME_ADMIN_PUK", SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPuk));
            SessionDispatcher.SharedSession.CurrentConfig.TseAdminPin = Encoding.ASCII.GetString(wrapper.AdminPin);
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_ADMIN_PIN", SessionDispatcher.SharedSession.CurrentConfig.TseAdminPin));
            SessionDispatcher.SharedSession.CurrentConfig.TseAdminPuk = Encoding.ASCII.GetString(wrapper.AdminPuk);
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_ADMIN_PUK", SessionDispatcher.SharedSession.CurrentConfig.TseAdminPuk));
            SessionDispatcher.SharedSession.CurrentConfig.TseClientId = wrapper.ClientId;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_CLIENT_ID", wrapper.ClientId));
            SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse = wrapper.SwissbitTse;
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("SWISSBIT_TSE", wrapper.SwissbitTse.ToString()));
        }

        /// <summary>
        /// Rebuilds an InitTse from the stored config, converting the stored PIN and PUK strings to
        /// ASCII bytes and stamping the current local time as a millisecond epoch. The stored
        /// strings must be non-null, because Encoding.GetBytes throws on a null string. SwissbitTse
        /// is left at its default.
        /// </summary>
        public static TseStatus InitTseStatus(string host)
        {
            return TseHttpCommunication.Initialize(new InitTse
            {
                ClientId = SessionDispatcher.SharedSession.CurrentConfig.TseClientId,
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                AdminPin = Encoding.ASCII.GetBytes(SessionDispatcher.SharedSession.CurrentConfig.TseAdminPin),
                TimeAdminPin = Encoding.ASCII.GetBytes(SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin),
                AdminPuk = Encoding.ASCII.GetBytes(SessionDispatcher.SharedSession.CurrentConfig.TseAdminPuk),
                TimeAdminPuk = Encoding.ASCII.GetBytes(SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPuk),
                DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath
            }, host);
        }

        /// <summary>
        /// Like InitTseStatus, but for the Swissbit call. Only the two PINs are set, so AdminPuk
        /// and TimeAdminPuk keep their defaults in the request sent to the device.
        /// </summary>
        public static WormStatus InitSwissStatus(string host)
        {
            return TseHttpCommunication.InitializeSwissbit(new InitTse
            {
                ClientId = SessionDispatcher.SharedSession.CurrentConfig.TseClientId,
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                AdminPin = Encoding.ASCII.GetBytes(SessionDispatcher.SharedSession.CurrentConfig.TseAdminPin),
                TimeAdminPin = Encoding.ASCII.GetBytes(SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin),
                DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath
            }, host);
        }

        /// <summary>
        /// Passes the caller's InitTse through unchanged. Unlike the parameterless overload, it
        /// does not stamp Date, so the caller must set it.
        /// </summary>
        public static WormStatus InitSwissStatus(string host, InitTse tse)
        {
            return TseHttpCommunication.InitializeSwissbit(tse, host);
        }

        /// <summary>
        /// All routes are registered here. Where a route checks a session, it repeats the same
        /// lookup: strip the "me" query value, then match it against SessionDispatcher.Sessions.
        /// </summary>
        public TseModule()
        {
            // Serves the TseSettings view only to a session whose user has the AccessToDeskIDs
            // setting.
            Get("/TseSettings", _ =>
            {
                // Quote and slash characters are removed before matching, so a query value of
                // "\"abc/\"" is compared as "abc".
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                // A missing session and a missing permission both produce 400, not 401. The
                // setting is found by indexing Settings with the enum value cast to int.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                return View["TseSettings"];
            });

            // Same guard as /TseSettings, serving the TseSettingsSwiss view instead.
            Get("/TseSettingsSwiss", _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                return View["TseSettingsSwiss"];
            });

            // Returns the stored TSE configuration as JSON for the settings page, behind the same
            // session and permission guard.
            Get<Response>("/TseVm", param =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                // AllowChanges is the inverse of TseInitialized, so once SaveTseSettingsAsync has
                // run it becomes false. PINs and PUKs are sent as the stored strings.
                var wrapper = new InitTseWrapper
                {
                    AllowChanges = !SessionDispatcher.SharedSession.CurrentConfig.TseInitialized,
                    AdminPin = SessionDispatcher.SharedSession.CurrentConfig.TseAdminPin,
                    AdminPuk = SessionDispatcher.SharedSession.CurrentConfig.TseAdminPuk,
                    TimeAdminPin = SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin,
                    TimeAdminPuk = SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPuk,
                    DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath,
                    ClientId = SessionDispatcher.SharedSession.CurrentConfig.TseClientId,
                    SwissbitTse = SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse
                };
                return Response.AsJson(wrapper);
            });

            // Returns the same configuration as /TseVm plus an activation date taken from the last
            // logged init attempt, wrapped in a one-element array.
            Get<Response>("/TseVmDummy", async param =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                // This fixed text is kept and returned when GetTseInitAttempts yields no entries.
                var activationDate = "Eintrag nicht gefunden";
                var attempts = await LogModule.GetTseInitAttempts();
                // Last() is used as the most recent attempt, so this relies on the order in which
                // GetTseInitAttempts returns its entries.
                if (attempts.Count > 0)
                {
                    // ChangedValue holds InitTse JSON, the shape the init-attempt and save log
                    // entries in this module write, and its Date is a millisecond epoch that
                    // FromMillisecondEpoch turns back into a DateTime.
                    var lastAttempt = JsonConvert.DeserializeObject<InitTse>(attempts.Last().ChangedValue);
                    activationDate = DateUtility.FromMillisecondEpoch(new DateTime(), lastAttempt.Date).ToString();
                }
                var wrapper = new InitTseWrapper
                {
                    AllowChanges = !SessionDispatcher.SharedSession.CurrentConfig.TseInitialized,
                    AdminPin = SessionDispatcher.SharedSession.CurrentConfig.TseAdminPin,
                    AdminPuk = SessionDispatcher.SharedSession.CurrentConfig.TseAdminPuk,
                    TimeAdminPin = SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin,
                    TimeAdminPuk = SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPuk,
                    DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath,
                    ClientId = SessionDispatcher.SharedSession.CurrentConfig.TseClientId,
                    SwissbitTse = SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse,
                    ActivationDate = activationDate
                };
                // The array wrapper gives the client a list even though only one record exists.
                return Response.AsJson(new [] { wrapper});
            });

            // Initializes the device from a form-bound InitTse and returns the raw status. It does
            // not save settings or write a log entry, and it requires a session but not
            // AccessToDeskIDs.
            Post<Response>("/InitTse", o =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var wrapper = this.Bind<InitTse>();
                // An empty device path or any empty PIN or PUK array ends the request with 400
                // before the device is contacted.
                if (string.IsNullOrEmpty(wrapper.DevicePath))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                if (wrapper.TimeAdminPin.Length == 0 || wrapper.TimeAdminPuk.Length == 0
                                                     || wrapper.AdminPin.Length == 0 || wrapper.AdminPuk.Length == 0)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                // Any Date sent by the client is replaced with the server's current time.
                wrapper.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
                // The configured address wins when it has non-whitespace text. A value of "  "
                // counts as blank, so the caller's host address is used instead.
                if (!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress))
                {
                    var statusIp = TseHttpCommunication.Initialize(wrapper, SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress);
                    return Response.AsJson(statusIp);
                }
                var status = TseHttpCommunication.Initialize(wrapper, Request.UserHostAddress);
                return Response.AsJson(status);
            });

            // Re-initializes the device using only the stored configuration, with no request body,
            // and returns the status without saving anything.
            Get<Response>("/SelfInitTse", o =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                if (!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress))
                {
                    var statusIp = InitTseStatus(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress);
                    return Response.AsJson(statusIp);
                }
                var status = InitTseStatus(Request.UserHostAddress);
                return Response.AsJson(status);
            });

            // Accepts the settings page's InitTseWrapper JSON, in which PINs are strings,
            // initializes the device on the path chosen by SwissbitTse, and saves and logs only on
            // success. A device failure returns JSON false with a normal status code, not an error
            // code.
            Post<Response>("/SaveTseSettingsWeb", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var body = Request.Body;
                // The body length is cast to int and the whole body is read into a single array of
                // that size before being decoded as UTF-8.
                var length = (int)body.Length;
                var bytes = new byte[length];
                body.Read(bytes, 0, length);
                var wrapper = JsonConvert.DeserializeObject<InitTseWrapper>(Encoding.UTF8.GetString(bytes));
                if (string.IsNullOrEmpty(wrapper.DevicePath))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                // These are string lengths here, because the wrapper carries PINs and PUKs as
                // text.
                if (wrapper.TimeAdminPin.Length == 0 || wrapper.TimeAdminPuk.Length == 0
                                                     || wrapper.AdminPin.Length == 0 || wrapper.AdminPuk.Length == 0)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                // Encoding.ASCII replaces any non-ASCII character with '?', so a PIN containing
                // "ü" is sent with a 0x3F byte in that position.
                var initTse = new InitTse
                {
                    AdminPin = Encoding.ASCII.GetBytes(wrapper.AdminPin),
                    AdminPuk = Encoding.ASCII.GetBytes(wrapper.AdminPuk),
                    TimeAdminPin = Encoding.ASCII.GetBytes(wrapper.TimeAdminPin),
                    TimeAdminPuk = Encoding.ASCII.GetBytes(wrapper.TimeAdminPuk),
                    DevicePath = wrapper.DevicePath,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                    ClientId = wrapper.ClientId,
                    SwissbitTse = wrapper.SwissbitTse
                };

                // The Swissbit result is judged by IsInitialized and the generic result by a
                // non-blank Exception text, matching the two status types.
                if (wrapper.SwissbitTse)
                {
                    var swissbitStatus = TseHttpCommunication.InitializeSwissbit(initTse, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);
                    if (!swissbitStatus.IsInitialized)
                    {
                        return Response.AsJson(false);
                    }
                }
                else
                {
                    var status =
                    TseHttpCommunication.Initialize(initTse,
                        !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                            ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                            : Request.UserHostAddress);
                    if (!string.IsNullOrWhiteSpace(status.Exception))
                    {
                        return Response.AsJson(false);
                    }
                }
                // Settings are persisted only after the device call succeeded, and the TSE_SAVE
                // log entry is written after the save, carrying the full InitTse as JSON.
                await SaveTseSettingsAsync(initTse);
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "TSE_SAVE",
                    EntryType = "110",
                    OriginalValue = "SAVE_SETTINGS",
                    ChangedValue = JsonConvert.SerializeObject(initTse)
                });
                return Response.AsJson(true);
            });

            // Same flow as /SaveTseSettingsWeb, but the body is an InitTse whose PIN and PUK
            // fields are byte arrays. Newtonsoft.Json reads byte arrays from base64 strings, so
            // the client must send them in that form.
            Post<Response>("/SaveTseSettings", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var body = Request.Body;
                var length = (int)body.Length;
                var bytes = new byte[length];
                body.Read(bytes, 0, length);

                var json = Encoding.UTF8.GetString(bytes);
                var wrapper = JsonConvert.DeserializeObject<InitTse>(json);

                if (string.IsNullOrEmpty(wrapper.DevicePath))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                if (wrapper.TimeAdminPin.Length == 0 || wrapper.TimeAdminPuk.Length == 0
                    || wrapper.AdminPin.Length == 0 || wrapper.AdminPuk.Length == 0)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                // Date is stamped after validation, so the logged JSON and the device request
                // carry the server time.
                wrapper.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
                if (wrapper.SwissbitTse)
                {
                    var swissbitStatus = TseHttpCommunication.InitializeSwissbit(wrapper, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);
                    if (!swissbitStatus.IsInitialized)
                    {
                        return Response.AsJson(false);
                    }
                }
                else
                {
                    var status = TseHttpCommunication.Initialize(wrapper, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);
                    if (!string.IsNullOrWhiteSpace(status.Exception))
                    {
                        return Response.AsJson(false);
                    }
                }
                await SaveTseSettingsAsync(wrapper);
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "TSE_SAVE",
                    EntryType = "110",
                    OriginalValue = "SAVE_SETTINGS",
                    ChangedValue = JsonConvert.SerializeObject(wrapper)
                });

                return Response.AsJson(true);
            });

            // Validates a posted InitTse and logs it as an init attempt before any device call, so
            // failed attempts are recorded too and can supply /TseVmDummy's date. If the config is
            // already initialized, it re-initializes and returns true. Otherwise it runs the
            // first-run call and returns the status object. Device failures answer 401.
            Post<Response>("/FirstRunTse", async parameter =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                if (session == null)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var body = Request.Body;
                var length = (int)body.Length;
                var bytes = new byte[length];
                body.Read(bytes, 0, length);
                var wrapper = JsonConvert.DeserializeObject<InitTse>(Encoding.UTF8.GetString(bytes));
                if (string.IsNullOrEmpty(wrapper.DevicePath))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                if (wrapper.TimeAdminPin.Length == 0 || wrapper.TimeAdminPuk.Length == 0
                                                     || wrapper.AdminPin.Length == 0 || wrapper.AdminPuk.Length == 0)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                wrapper.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);

                // The variable is typed object because it holds a WormStatus or a TseStatus
                // depending on the branch, and each branch casts it back to the type it assigned.
                object status = null;

                LogModule.SaveLog(
                    new LogEntry
                    {
                        Comment = "TSE_INIT",
                        EntryType = "110",
                        OriginalValue = "INIT_ATTEMPT",
                        ChangedValue = JsonConvert.SerializeObject(wrapper)
                    });


                // In this branch, InitSwissStatus and InitTseStatus build their request from the
                // stored config, not the posted body. The posted values are only written to the
                // settings afterwards.
                if (SessionDispatcher.SharedSession.CurrentConfig.TseInitialized)
                {
                    //If the KASSENSICHV data are set we can try to activate it again in case the activation failed previously
                    if (wrapper.SwissbitTse)
                    {
                        status = InitSwissStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                            ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                            : Request.UserHostAddress);

                        if (!((WormStatus)status).IsInitialized)
                        {
                            return new Response { StatusCode = HttpStatusCode.Unauthorized };
                        }
                    }
                    else
                    {
                        status = InitTseStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                            : Request.UserHostAddress);

                        if (!string.IsNullOrWhiteSpace(((TseStatus)status).Exception))
                        {
                            return new Response { StatusCode = HttpStatusCode.Unauthorized };
                        }
                    }
                    // After a successful re-initialization, the posted wrapper replaces the stored
                    // credentials, device path, client id and SwissbitTse flag.
                    await SaveTseSettingsAsync(wrapper);
                    return Response.AsJson(true);
                }

                // First-run branch. The helper called here has already saved the settings whenever
                // the status carries no exception.
                if (wrapper.SwissbitTse)
                {
                    status = await FirstRunSwissbitAsync(wrapper, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);

                    if (!((WormStatus)status).IsInitialized)
                    {
                        return new Response { StatusCode = HttpStatusCode.Unauthorized };
                    }
                }
                else
                {
                    status = await FirstRunTseAsync(wrapper, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);
                    // A status with no exception but MaxClients == 0 is still refused with 401,
                    // although FirstRunTseAsync has already persisted the settings by then.
                    if (!string.IsNullOrWhiteSpace(((TseStatus)status).Exception) || ((TseStatus)status).MaxClients == 0)
                    {
                        return new Response { StatusCode = HttpStatusCode.Unauthorized };
                    }
                }

                // Serializes whichever status type the branch produced, so the JSON shape differs
                // between the Swissbit and generic paths.
                return Response.AsJson(status);
            });

            // Web variant of /FirstRunTse that binds an InitTseWrapper with string PINs and
            // performs no session lookup. SwissbitTse is not copied into the InitTse it builds; it
            // is set to true only in the Swissbit branches just before saving.
            Post<Response>("/FirstRunTseWeb", async parameter =>
            {
                var wrapper = this.Bind<InitTseWrapper>();
                if (string.IsNullOrEmpty(wrapper.DevicePath))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                if (wrapper.TimeAdminPin.Length == 0 || wrapper.TimeAdminPuk.Length == 0
                                                     || wrapper.AdminPin.Length == 0 || wrapper.AdminPuk.Length == 0)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var wrappedInitTse = new InitTse
                {
                    AdminPin = Encoding.ASCII.GetBytes(wrapper.AdminPin),
                    AdminPuk = Encoding.ASCII.GetBytes(wrapper.AdminPuk),
                    TimeAdminPin = Encoding.ASCII.GetBytes(wrapper.TimeAdminPin),
                    TimeAdminPuk = Encoding.ASCII.GetBytes(wrapper.TimeAdminPuk),
                    DevicePath = wrapper.DevicePath,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                    ClientId = wrapper.ClientId
                };

                // The logged JSON lacks the SwissbitTse value, which is still at its default at
                // this point.
                LogModule.SaveLog(
                    new LogEntry
                    {
                        Comment = "TSE_INIT",
                        EntryType = "110",
                        OriginalValue = "INIT_ATTEMPT",
                        ChangedValue = JsonConvert.SerializeObject(wrappedInitTse)
                    });
                object status;

                // Re-initialization from the stored config, as in /FirstRunTse. Both sub-branches
                // save the posted values and return true.
                if (SessionDispatcher.SharedSession.CurrentConfig.TseInitialized)
                {
                    //If the data are set we can try to activate it again in case the activation failed previously
                    if (wrapper.SwissbitTse)
                    {
                        status = InitSwissStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                            ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                            : Request.UserHostAddress);

                        if (!((WormStatus)status).IsInitialized)
                        {
                            return new Response { StatusCode = HttpStatusCode.Unauthorized };
                        }
                        
                        // Set before saving so SWISSBIT_TSE is persisted as "True".
                        wrappedInitTse.SwissbitTse = true;

                        await SaveTseSettingsAsync(wrappedInitTse);
                        return Response.AsJson(true);

                    }

                    // Reached only when SwissbitTse is false, so the generic path saves
                    // SwissbitTse as false.
                    status = InitTseStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);

                    if (!string.IsNullOrWhiteSpace(((TseStatus)status).Exception))
                    {
                        return new Response { StatusCode = HttpStatusCode.Unauthorized };
                    }

                    await SaveTseSettingsAsync(wrappedInitTse);
                    return Response.AsJson(true);
                }


                // In both first-run paths the settings are saved twice: once inside the helper and
                // again here. On the Swissbit path, the first save stores SwissbitTse as false and
                // the second overwrites it with true.
                if (wrapper.SwissbitTse)
                {
                    status = await FirstRunSwissbitAsync(wrappedInitTse, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);

                    // Rejects the request even though FirstRunSwissbitAsync may already have saved
                    // the settings when there was no exception text.
                    if (!((WormStatus)status).IsInitialized)
                    {
                        return new Response { StatusCode = HttpStatusCode.Unauthorized };
                    }
                    wrappedInitTse.SwissbitTse = true;
                    await SaveTseSettingsAsync(wrappedInitTse);
                }
                else
                {
                    status = await FirstRunTseAsync(wrappedInitTse,
                        !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                            ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                            : Request.UserHostAddress);
                    if (!string.IsNullOrWhiteSpace(((TseStatus)status).Exception) ||
                        ((TseStatus)status).MaxClients == 0)
                    {
                        return new Response { StatusCode = HttpStatusCode.Unauthorized };
                    }
                    // Repeats the save already done inside FirstRunTseAsync. It is reached only
                    // when there was no exception and MaxClients is non-zero.
                    await SaveTseSettingsAsync(wrappedInitTse);
                }

                return Response.AsJson(status);

            });

            // Returns the generic device status without any session or permission check.
            Get<Response>("/GetTseStatus", o =>
            {
                var status = TseHttpCommunication.GetStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                    : Request.UserHostAddress);
                return Response.AsJson(status);
            });

            // Despite its name, this route runs InitSwissStatus, which sends an initialize request
            // built from the stored config rather than a status-only query.
            Get<Response>("/GetSwissBitStatus", o =>
            {
                var status = InitSwissStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                    : Request.UserHostAddress);
                return Response.AsJson(status);
            });

            // Maps a register id to the device using the clientId and pin query values, with the
            // same quote and slash stripping as the session id. Unlike the unblock routes, the pin
            // is passed as a string, not ASCII bytes. SerialNumber is sent as an empty array, and
            // the route performs no session check.
            Get<bool>("/MapErsToKey", o =>
            {
                var clientid = ((string)Request.Query.clientId.Value).Replace("\"", "").Replace("/", "");
                var pin = ((string)Request.Query.pin.Value).Replace("\"", "").Replace("/", "");
                var ersToKey = new ErsToKey
                {
                    DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath,
                    RegisterId = clientid,
                    TimeAdminAuth = pin,
                    SerialNumber = new byte[] {}
                };
                return TseHttpCommunication.MapErsToKey(ersToKey, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                    : Request.UserHostAddress);
            });

            // Guarded by HasDeskAccess instead of the session lookup. It unblocks the "Admin" user
            // with a PUK and a new PIN taken from the query string, and returns the raw status
            // without updating the stored admin PIN.
            Get<Response>("/UnblockAdmin", o =>
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var puk = ((string)Request.Query.puk.Value).Replace("\"", "").Replace("/", "");
                var newPin = ((string)Request.Query.newPin.Value).Replace("\"", "").Replace("/", "");
                var unblock = new UnblockUser
                {
                    DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath,
                    NewPin = Encoding.ASCII.GetBytes(newPin),
                    Puk = Encoding.ASCII.GetBytes(puk),
                    UserName = "Admin"
                };
                var status = TseHttpCommunication.UnblockUser(unblock,
                    !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);
                return Response.AsJson(status);
            });

            // Same as /UnblockAdmin but for "TimeAdmin". On success, it also stores the new PIN as
            // the TSE time admin PIN, keeping later InitTseStatus and InitSwissStatus calls in
            // step with the device.
            Get<Response>("/UnblockTimeAdmin", async o =>
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var puk = ((string)Request.Query.puk.Value).Replace("\"", "").Replace("/", "");
                var newPin = ((string)Request.Query.newPin.Value).Replace("\"", "").Replace("/", "");
                var unblock = new UnblockUser
                {
                    DevicePath = SessionDispatcher.SharedSession.CurrentConfig.TsePath,
                    NewPin = Encoding.ASCII.GetBytes(newPin),
                    Puk = Encoding.ASCII.GetBytes(puk),
                    UserName = "TimeAdmin"
                };
                var status = TseHttpCommunication.UnblockUser(unblock,
                    !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                        : Request.UserHostAddress);
                // Only a status of 0 counts as success. Any other value is returned as-is, and the
                // stored PIN stays unchanged.
                if (status != 0)
                {
                    return Response.AsJson(status);
                }
                // Only the PIN is updated; the stored TseTimeAdminPuk keeps its old value.
                SessionDispatcher.SharedSession.CurrentConfig.TseTimeAdminPin = newPin;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TSE_TIME_ADMIN_PIN", newPin));
                return Response.AsJson(status);
            });
        }
    }
}
