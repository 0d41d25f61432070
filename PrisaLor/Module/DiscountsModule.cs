/*
 * Serves the discounts page and edits the discount list cached in the shared session. The page and
 * the write routes identify the caller by a session id in the "me" query value and require the
 * AccessToDeskIDs user setting; the read-only list route checks neither. Each change is first
 * persisted through DiscountModule, then mirrored into SharedSession.Discounts and logged. Every
 * write route answers with the full current list, which stays unchanged when persisting fails.
 */
using System.Linq;
using PrisaLor.Model;
using Nancy;
using Nancy.ModelBinding;
using PrisaLor.Extension;
using LorsaLio.Module;
using IxnoNo;

namespace PrisaLor.Module
{
    public sealed class DiscountsModule : NancyModule
    {
        public DiscountsModule()
        {
            Get("/Discounts", _ =>
            { 
                // Quotes and slashes are stripped from the id, so a quoted "abc" becomes abc,
                // before it is matched exactly against open sessions. An empty session list gives
                // null, the same as no match.
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");             
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                
                // A missing session or a missing setting yields 400 instead of the view.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]) return new Response().StatusCode = HttpStatusCode.BadRequest;
                
                return View["Discounts"];
            });

            // Returns a copied array of the cached list, without any session check.
            Get<Response>("/GetDiscounts", _ => Response.AsJson(SessionDispatcher.SharedSession.Discounts.ToArray()));

            Post<Response>("/SaveDiscount", async _ =>
            {
                // A missing me value is treated as an empty id before the same lookup and
                // permission check as the page.
                var sessionId = ((string) Request.Query.me.Value ?? "").Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;

                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]) return HttpStatusCode.BadRequest;

                var discount = this.Bind<Discount>();
                
                // An id of 0 marks a new discount. After saving, the record most recently created
                // is fetched back with GetLastCreatedDiscount and cached instead of the bound
                // object. The log's original value is therefore 0.
                if (discount.DiscountId == 0)
                {
                    // If persisting fails, the list is returned untouched, so callers see a
                    // failure only as an unchanged list.
                    if (!await DiscountModule.SaveDiscount(discount)) return Response.AsJson(SessionDispatcher.SharedSession.Discounts.ToArray());
                    
                    SessionDispatcher.SharedSession.Discounts.Add(await DiscountModule.GetLastCreatedDiscount());
                    
                    LogModule.SaveLog(new IxnoNo.LogEntry()
                    {
                        Comment = "OFFICE_DISCOUNTS",
                        EntryType = "110", // added discount
                        OriginalValue = discount.DiscountId.ToString(),
                        ChangedValue = discount.ToString()
                    });
                }
                else
                {
                    if (!await DiscountModule.SaveDiscount(discount)) return Response.AsJson(SessionDispatcher.SharedSession.Discounts.ToArray());
                    
                    // Replaces the cached entry with the same id in place, which keeps the list
                    // order. If no cached entry has that id, First throws.
                    SessionDispatcher.SharedSession.Discounts[SessionDispatcher.SharedSession.Discounts.IndexOf(SessionDispatcher.SharedSession.Discounts.First(x => x.DiscountId == discount.DiscountId))] = discount;
                    
                    LogModule.SaveLog(new IxnoNo.LogEntry()
                    {
                        Comment = "OFFICE_DISCOUNTS",
                        EntryType = "120", // modified discount
                        OriginalValue = discount.DiscountId.ToString(),
                        ChangedValue = discount.ToString()
                    });
                }
                
                return Response.AsJson(SessionDispatcher.SharedSession.Discounts.ToArray());
            });

            Post<Response>("/DeleteDiscount", async _ =>
            {
                var sessionId = ((string) Request.Query.me.Value ?? "").Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;

                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]) return HttpStatusCode.BadRequest;

                var discount = this.Bind<Discount>();

                // The cache is pruned only after the delete succeeds, and RemoveAll drops every
                // entry with that id.
                if (!await DiscountModule.DeleteDiscount(discount)) return Response.AsJson(SessionDispatcher.SharedSession.Discounts.ToArray());
                
                SessionDispatcher.SharedSession.Discounts.RemoveAll(x => x.DiscountId == discount.DiscountId);
                
                LogModule.SaveLog(new IxnoNo.LogEntry()
                {
                    Comment = "OFFICE_DISCOUNTS",
                    EntryType = "130", // deleted discount
                    OriginalValue = discount.DiscountId.ToString(),
                    ChangedValue = discount.ToString()
                });

                return Response.AsJson(SessionDispatcher.SharedSession.Discounts.ToArray());
            });
        }
    }
}
