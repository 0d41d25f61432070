/*
 * Serves HTTP routes that check the TSE status, log users in, and look up the user behind a
 * session. Each login route builds a CompositeSession, adds it to the shared
 * SessionDispatcher.Sessions collection, writes a LOGIN log entry and returns the session's
 * SessionId. GetActiveUser later takes that id as its "me" query value and searches the same
 * collection. Both TSE routes send the configured TseIpAddress, or the caller's host address when
 * that setting is blank, to whichever status call the SwissbitTse flag selects.
 */
using System;
using System.Linq;
using PrisaLor.Containers;
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using IxnoNo.Wrappers;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    public sealed class SessionModule : NancyModule
    {
        public SessionModule()
        {
            Get("/checkTseStatus", _ =>
            {
                try
                {
                    // The result is true when the status call reports non-blank Exception text.
                    // For example, with TseIpAddress set to "" the request's UserHostAddress is
                    // checked instead.
                    var doTseStatus = SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse
                        ? !string.IsNullOrWhiteSpace(
                            TseModule.InitSwissStatus(string.IsNullOrWhiteSpace(SessionDispatcher
                                .SharedSession
                                .CurrentConfig
                                .TseIpAddress)
                                ? Request.UserHostAddress
                                : SessionDispatcher
                                    .SharedSession
                                    .CurrentConfig
                                    .TseIpAddress).Exception)
                        : !string.IsNullOrWhiteSpace(
                            TseModule.InitTseStatus(string.IsNullOrWhiteSpace(SessionDispatcher
                                .SharedSession
                                .CurrentConfig
                                .TseIpAddress)
                                ? Request.UserHostAddress
                                : SessionDispatcher
                                    .SharedSession
                                    .CurrentConfig
                                    .TseIpAddress).Exception);
                    // A true value means an error was reported, so the answer is false.
                    if (doTseStatus)
                        return Response.AsJson(false);
                }
                catch (Exception)
                {
                    // Exceptions from reading the config or from the status call also answer
                    // false, so this route only ever returns a boolean.
                    return Response.AsJson(false);
                }

                // Reached only when the reported Exception text was null or whitespace.
                return Response.AsJson(true);
            });
            // Uses the same address choice, but returns the whole status object instead of a
            // boolean.
            Get("/checkTseStatusMessage", _ =>
            {
                try
                {
                    if (SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse)
                        return Response.AsJson(TseModule.InitSwissStatus(string.IsNullOrWhiteSpace
                            (SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                            ? Request.UserHostAddress
                            : SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress));

                    return Response.AsJson(TseModule.InitTseStatus(string.IsNullOrWhiteSpace
                        (SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                        ? Request.UserHostAddress
                        : SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress));
                }
                catch (Exception)
                {
                    // On failure the JSON is a bare false rather than a status object, so clients
                    // must handle both shapes.
                    return Response.AsJson(false);
                }
            });
            Post("/LoginUser", async _ =>
            {
                // Binds the request body to PassWrapper and looks the user up by its PotzWord
                // value.
                var user = await LorsaLio.Module.UsersModule.GetUserByPassword(this.Bind<PassWrapper>().PotzWord);
                // Answers the string "0" when no user matches or when Settings[8] is false.
                // LoginPlebUser skips this settings check.
                if (user == null || !user.Settings[8])
                    return Response.AsJson("0");
                // Clears the password before the user is stored in the session, which
                // GetActiveUser later serializes.
                user.Password = string.Empty;
                var session = new CompositeSession
                {
                    SessionUser = user,
                    ActiveUser = user
                };
                // Adding the session here is what lets GetActiveUser find it by id.
                SessionDispatcher.Sessions.Add(session);
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "LOGIN",
                    EntryType = "110",
                    OriginalValue = "REGULAR",
                    ChangedValue = session.SessionUser.ToString()
                });
                return Response.AsJson(session.SessionId);
            });
            Post("/LoginPlebUser", async _ =>
            {
                var user = await LorsaLio.Module.UsersModule.GetUserByPassword(this.Bind<PassWrapper>().PotzWord);
                // Any matching user is accepted here, with no settings check.
                if (user == null)
                    return Response.AsJson("0");
                user.Password = string.Empty;
                var session = new CompositeSession
                {
                    SessionUser = user,
                    ActiveUser = user
                };
                SessionDispatcher.Sessions.Add(session);
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "LOGIN",
                    EntryType = "110",
                    OriginalValue = "CLIENT",
                    ChangedValue = session.SessionUser.ToString()
                });
                return Response.AsJson(session.SessionId);
            });
            Post("/LoginUserMagnetic", async _ =>
            {
                // The magnetic key is read from the same PotzWord field of the bound body.
                var user = await LorsaLio.Module.UsersModule.GetUserByMagneticKey(this.Bind<PassWrapper>().PotzWord);
                if (user == null)
                    return Response.AsJson("0");
                user.Password = string.Empty;
                var session = new CompositeSession
                {
                    SessionUser = user,
                    ActiveUser = user
                };
                SessionDispatcher.Sessions.Add(session);
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "LOGIN",
                    EntryType = "110",
                    OriginalValue = "MAGNETIC",
                    ChangedValue = session.SessionUser.ToString()
                });
                return Response.AsJson(session.SessionId);
            });
            // ReSharper disable once UnusedParameter.Local
            Post("/LoginTerminal", _ =>
            {
                // Builds a session from fixed User and Level objects with Id -5000. It takes no
                // credentials from the request.
                var session = new CompositeSession
                {
                    SessionUser = new User
                    {
                        Name = "Terminal",
                        Id = -5000
                    },
                    ActiveLevel = new Level
                    {
                        Name = "Bestellungen",
                        Id = -5000
                    }
                };
                // Set after construction because the name reads SessionId from the new session
                // object.
                session.ActiveLevelDetail = new LevelDetail
                {
                    Name = "TS" + session.SessionId,
                    Id = -5000,
                    LevelId = -5000,
                    Description = "Terminal"
                };
                // Matches the other logins, where ActiveUser starts as the logged-in user.
                session.ActiveUser = session.SessionUser;
                SessionDispatcher.Sessions.Add(session);
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "LOGIN",
                    EntryType = "110",
                    OriginalValue = "TERMINAL",
                    ChangedValue = "ORDER_TERMINAL"
                });
                return Response.AsJson(session.SessionId);
            });

            Get("/GetActiveUser", _ =>
            {
                // Strips every double quote and slash from the "me" value, so "\"abc\"" becomes
                // abc.
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // Yields null when the collection is empty or no id matches. If ids repeat, the
                // first match wins.
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault
                    (
                        x => x.SessionId.Equals(sessionId)
                    )
                    : null;
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                // For password, pleb and magnetic logins, the returned user has the password
                // cleared at login.
                return Response.AsJson(session.SessionUser);
            });
        }
    }
}
