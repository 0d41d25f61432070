/*
 * Manages the level details held in the shared session's LevelDetails list and stored through
 * LevelsDetailModule. Callers are matched to a session by the "me" query value. The page view and
 * selection look that session up directly, while save and delete go through
 * SessionDispatcher.HasDeskAccess. Save and delete write to storage first and change the shared
 * list only on success, so the list follows what was stored.
 */
using System.Linq;
using PrisaLor.Extension;
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    /// <summary>
    /// Modul für das Verwalten von Levelbuendeln
    /// </summary>
    public sealed class LevelDetailsModule : NancyModule
    {
        public LevelDetailsModule()
        {
            Get("/LevelDetails", _ =>
            {
                // Double quotes and slashes are stripped from the query value before it is
                // compared with session ids. Both branches give null when no session matches,
                // including an empty list.
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // Only a found session whose user has the AccessToDeskIDs setting on gets the
                // view. Every other caller gets 400.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }

                return View["LevelDetails"];
            });

            Get("/GetLevelDetails", _ => Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray()));

            Post("/SaveLevelDetail", async _ =>
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }

                var levelDetail = this.Bind<LevelDetail>();

                //Prevent null users in the Table!
                if (!levelDetail.Users.Any())
                {
                    // An empty Users collection ends the request with a plain false, and nothing
                    // is stored.
                    return false;
                }

                // For these editions, a LevelId of 1 or more than 51 cached details returns the
                // unchanged list without saving. With 52 entries, for example, new and changed
                // details alike are dropped. Otherwise a marker is printed and the save goes on.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("GastroM") ||
                    SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("GastroExpress") ||
                    SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("TaxKasseM"))
                {
                    if (levelDetail.LevelId == 1)
                    {
                        return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
                    }

                    if (SessionDispatcher.SharedSession.LevelDetails.Count > 51)
                    {
                        return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
                    }

                    System.Console.WriteLine("MEROLTOBUKU");
                }

                // This is the same rule with a limit of 26. An edition string that matches both
                // this block and the one above is checked by both.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("GastroS"))
                {
                    if (levelDetail.LevelId == 1)
                    {
                        return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
                    }

                    if (SessionDispatcher.SharedSession.LevelDetails.Count > 26)
                    {
                        return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
                    }

                    System.Console.WriteLine("SEROLTOBUKU");
                }

                // && binds tighter than ||, so this block runs for the first name without its
                // longer variant, or for the last name alone. It has no LevelId check and refuses
                // only beyond 101 entries.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("GastroL") &&
                    !SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("GastroLe") ||
                    SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Contains("TaxKasseL"))
                {
                    if (SessionDispatcher.SharedSession.LevelDetails.Count > 101)
                    {
                        return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
                    }

                    System.Console.WriteLine("LEROLTOBUKU");
                }


                // An Id of 0 marks a new detail. After a successful save, the stored record is
                // read back and appended, and the save is logged as type 110 with an original
                // value of 0.
                if (levelDetail.Id == 0)
                {
                    if (await LevelsDetailModule.SaveLevelDetail(levelDetail))
                    {
                        var ld = await LevelsDetailModule.GetLastCreatedLevelDetail();
                        SessionDispatcher.SharedSession.LevelDetails.Add(ld);
                        LogModule.SaveLog(new LogEntry
                        {
                            Comment = "OFFICE_LEVEL-DETAILS",
                            EntryType = "110",
                            OriginalValue = levelDetail.Id.ToString(),
                            ChangedValue = levelDetail.ToString()
                        });
                    }
                }
                else
                {
                    if (await LevelsDetailModule.SaveLevelDetail(levelDetail))
                    {
                        // The cached entry with the same Id is replaced at its position. If none
                        // exists, First throws after storage has already succeeded. Updates are
                        // logged as type 120.
                        SessionDispatcher.SharedSession.LevelDetails[
                                SessionDispatcher.SharedSession.LevelDetails.IndexOf(
                                    SessionDispatcher.SharedSession.LevelDetails.First(x => x.Id == levelDetail.Id))] =
                            levelDetail;
                        LogModule.SaveLog(new LogEntry
                        {
                            Comment = "OFFICE_LEVEL-DETAILS",
                            EntryType = "120",
                            OriginalValue = levelDetail.Id.ToString(),
                            ChangedValue = levelDetail.ToString()
                        });
                    }
                }

                // The reply is the full list whether or not the save succeeded.
                return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
            });

            Post("/DeleteLevelDetail", async _ =>
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }

                var levelDetail = this.Bind<LevelDetail>();

                // RemoveAll drops every cached entry with that Id, but only when storage reports
                // success.
                if (await LevelsDetailModule.DeleteLevelDetail(levelDetail))
                {
                    SessionDispatcher.SharedSession.LevelDetails.RemoveAll(x => x.Id == levelDetail.Id);
                }

                return Response.AsJson(SessionDispatcher.SharedSession.LevelDetails.ToArray());
            });

            Post("/SelectLevelDetail", _ =>
            {
                var levelDetail = this.Bind<LevelDetail>();

                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (session == null)
                {
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                }

                // The detail is stored as posted rather than taken from the shared list. Any
                // existing session may set it without a desk access check.
                session.ActiveLevelDetail = levelDetail;

                return Response.AsJson(true);
            });
        }
    }
}
