/*
 * Serves the supplements page and keeps the shared session's supplement list in step with the
 * store. The page route checks the caller's session and desk access first. Save and delete write
 * through ProductSupplementModule, change the cached list only when the write succeeds, log the
 * change, and return the whole cached list.
 */
using PrisaLor.Extension;
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using System.Linq;

namespace PrisaLor.Module
{
    public sealed class SupplementsModule : NancyModule
    {
        public SupplementsModule()
        {
            Get("/Supplements", _ =>
            {
                var sessionId = ((string)(Request.Query.me.Value)).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;

                // Without a session matching the stripped me query value, or when the user's
                // AccessToDeskIDs setting is false, a 400 response is sent instead of the view.
                return (session == null) || session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs] == false ? (object)new Response { StatusCode = HttpStatusCode.BadRequest } : View["Supplements"];
            });

            Get("/GetSupplements", _ => Response.AsJson(SessionDispatcher.SharedSession.Supplements));

            Post("/SaveSupplement", async _ =>
            {
                var receivedSupplement = this.Bind<ProductSupplement>();
                // Id 0 marks a new supplement; after saving, the record is read back from the
                // store so the cached entry carries its assigned Id, while the log entry still
                // records the incoming Id of 0.
                if (receivedSupplement.Id == 0) { if (await ProductSupplementModule.SaveProductSupplement(receivedSupplement)) { SessionDispatcher.SharedSession.Supplements.Add(await ProductSupplementModule.GetLastCreatedSupplement()); LogModule.SaveLog(new LogEntry { Comment = "OFFICE_SUPPLEMENTS", EntryType = "110", OriginalValue = receivedSupplement.Id.ToString(), ChangedValue = receivedSupplement.ToString() }); } }
                else { if (await ProductSupplementModule.SaveProductSupplement(receivedSupplement)) { SessionDispatcher.SharedSession.Supplements[SessionDispatcher.SharedSession.Supplements.IndexOf(SessionDispatcher.SharedSession.Supplements.First(x => x.Id == receivedSupplement.Id))] = receivedSupplement; LogModule.SaveLog(new LogEntry { Comment = "OFFICE_SUPPLEMENTS", EntryType = "120", OriginalValue = receivedSupplement.Id.ToString(), ChangedValue = receivedSupplement.ToString() }); } }

                return Response.AsJson(SessionDispatcher.SharedSession.Supplements);
            });

            Post("/DeleteSupplement", async _ =>
            {
                var supplementToDelete = this.Bind<ProductSupplement>();
                // The cached entry is removed only after the store reports the delete succeeded.
                if (await ProductSupplementModule.DeleteProductSupplement(supplementToDelete)) { SessionDispatcher.SharedSession.Supplements.RemoveAll(x => x.Id == supplementToDelete.Id); LogModule.SaveLog(new LogEntry { Comment = "OFFICE_SUPPLEMENTS", EntryType = "130", OriginalValue = supplementToDelete.Id.ToString(), ChangedValue = supplementToDelete.ToString() }); }

                return Response.AsJson(SessionDispatcher.SharedSession.Supplements);
            });
        }
    }
}
