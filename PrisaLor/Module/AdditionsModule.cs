/*
 * Serves HTTP routes for viewing and editing product additions, keeping an in-memory list in the
 * shared session in step with ProductAdditionModule. The page route checks the caller's session
 * and its desk-ID setting before rendering. The two read routes return the cached list, either
 * whole or filtered by a category's mode. Save and delete first check desk access, bind a
 * ProductAddition from the request and write it through. They update the cached list only when
 * that write succeeds, then log the attempt and return the whole list.
 */
using PrisaLor.Extension;
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using MoreLinq.Extensions;
using Nancy;
using Nancy.ModelBinding;
using System.Linq;

namespace PrisaLor.Module
{
    public sealed class AdditionsModule : NancyModule
    {
        public AdditionsModule() : base()
        {
            Get("/Additions/", delegate
            {
                // The session id is the "me" query value with double quotes and slashes stripped,
                // so "\"ab/c\"" becomes abc.
                var sessionId = ((string)(Request.Query.me.Value)).Replace("\"", "").Replace("/", "");
                // If no session matches, this yields null, and the next check turns that into a
                // 400 response.
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Nancy.Response()
                    {
                        StatusCode = HttpStatusCode.BadRequest,
                    };
                }
                return View["Additions"];
            });

            Get<Nancy.Response>("/GetAdditionsByCategoryId", delegate
            {
                var categoryId = ((string)(Request.Query.me.Value)).Replace("\"", "").Replace("/", "");
                // First and int.Parse throw if the value is not a number or no category has that
                // id.
                var cat = SessionDispatcher.SharedSession.Categories.First(x => x.Id == int.Parse(categoryId));
                var additions = SessionDispatcher.SharedSession.Additions.Where(x=>x.Mode == cat.Mode);
                return Response.AsJson(additions.ToArray());
            });
            Get<Nancy.Response>("/GetAdditions", delegate
            {
                return Response.AsJson(SessionDispatcher.SharedSession.Additions);
            });
            Post<Nancy.Response>("/SaveAddition", async delegate
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Nancy.Response()
                    {
                        StatusCode = HttpStatusCode.BadRequest,
                    };
                }
                var addition = this.Bind<ProductAddition>();
                if (addition.Id == 0)
                {
                    // An Id of 0 marks a new addition; after a successful save the newest record
                    // is read back, so the cached copy carries its assigned id.
                    if (await ProductAdditionModule.SaveProductAddition(addition))
                        SessionDispatcher.SharedSession.Additions.Add(await ProductAdditionModule.GetLastCreatedProductAddition());
                }
                else
                {
                    if(await ProductAdditionModule.SaveProductAddition(addition))
                    {
                        // This replaces the cached entry at its position; First throws if no
                        // cached addition has this id.
                        SessionDispatcher.SharedSession.Additions[SessionDispatcher.SharedSession.Additions.IndexOf(SessionDispatcher.SharedSession.Additions.First(x=>x.Id == addition.Id))] = addition;
                    }                    
                }
                // The log is written whether or not the save succeeded, with entry type "110" for
                // saves and "130" for deletes.
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = "OFFICE",
                    EntryType = "110",
                    OriginalValue = addition.Id.ToString(),
                    ChangedValue = addition.ToString()
                });
                IResponseFormatter formatter = Response;
                return formatter.AsJson(SessionDispatcher.SharedSession.Additions);
            });
            Post<Nancy.Response>("/DeleteAddition", async delegate
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Nancy.Response()
                    {
                        StatusCode = HttpStatusCode.BadRequest,
                    };
                }
                var addition = this.Bind<ProductAddition>();
                if (await ProductAdditionModule.DeleteProductAddition(addition))
                {
                    // RemoveAll drops every cached entry sharing this id.
                    SessionDispatcher.SharedSession.Additions.RemoveAll(x => x.Id == addition.Id);
                }
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = "OFFICE",
                    EntryType = "130",
                    OriginalValue = addition.Id.ToString(),
                    ChangedValue = addition.ToString()
                });
                IResponseFormatter formatter = Response;
                return formatter.AsJson(SessionDispatcher.SharedSession.Additions);
            });
        }
    }
}
