/*
 * Registers HTTP endpoints on a Nancy module for levels: a Levels page, JSON lists of levels with
 * or without their details, saving a level and picking the active level of a session. Callers are
 * identified by the "me" query value, which is matched against the SessionId of the sessions in
 * SessionDispatcher.Sessions. Reads come from the in-memory SessionDispatcher.SharedSession. A
 * save goes through LorsaLio.Module.LevelsModule, and only on success is that cached list patched
 * and the change logged.
 */
using PrisaLor.Extension;
using PrisaLor.Model;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using System;
using System.Linq;

namespace PrisaLor.Module
{
    public sealed class LevelModule : NancyModule
    {
        public LevelModule()
        {
            Get("/Levels", _ =>
            {
                // The "me" value has every double quote and slash removed before lookup, so a
                // value such as "\"ab/c\"" matches the session id abc.
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                CompositeSession compositeSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;

                // A 400 is returned unless a matching session exists and its user has the
                // AccessToDeskIDs setting switched on.
                if (!(compositeSession != null && compositeSession.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }

                return View["Levels"];
            });


            Get<Response>("/GetLevels", _ =>
            {
                return Response.AsJson(SessionDispatcher.SharedSession.Levels, HttpStatusCode.OK);
            });

            Get<Response>("/GetLevelsAndDetails", _ =>
            {
                // Fills LevelDetails on each level with the cached details whose LevelId equals
                // that level's Id, so a level with no details gets an empty list.
                var levelsDetails = new System.Collections.Generic.List<Level>();
                levelsDetails.AddRange(SessionDispatcher.SharedSession.Levels);
                foreach (Level t in levelsDetails)
                {
                    t.LevelDetails = SessionDispatcher.SharedSession.LevelDetails.Where(x => x.LevelId == t.Id).ToList();
                }

                return Response.AsJson(levelsDetails, HttpStatusCode.OK);
            });

            Post<Response>("/SaveLevel", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                CompositeSession compositeSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;

                // Same check as the Levels page: a missing session or a user without
                // AccessToDeskIDs gets a 400 before anything is bound or stored.
                if (!(compositeSession != null && compositeSession.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }

                Level level = this.Bind<Level>();
                long result = await LorsaLio.Module.LevelsModule.UpdateLevel(level);

                // A nonzero result is taken as success. Only then is the cached entry with the
                // same Id replaced and a log entry written, and First throws if the cache has no
                // such Id.
                if (result != 0)
                {
                    SessionDispatcher.SharedSession.Levels[SessionDispatcher.SharedSession.Levels.IndexOf(SessionDispatcher.SharedSession.Levels.First(x=>x.Id==level.Id))] = level;
                    LorsaLio.Module.LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_LEVELS", 
                        EntryType = "120",
                        OriginalValue = level.Id.ToString(),
                        ChangedValue = level.ToString()
                    });
                }

                // The reply is the full level list read back from the store whether or not the
                // update succeeded.
                return Response.AsJson(await LorsaLio.Module.LevelsModule.GetAllLevels(), HttpStatusCode.OK);
            });

            Post<Response>("/SelectLevel", _ =>
            {
                Level level = this.Bind<Level>();

                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                CompositeSession compositeSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // Unlike saving, this route only needs a matching session and does not check the
                // AccessToDeskIDs setting.
                if (compositeSession == null)
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }

                compositeSession.ActiveLevel = level;

                return Response.AsJson(true, HttpStatusCode.OK);
            });
        }
    }

}
