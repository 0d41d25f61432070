/*
 * Exposes two Nancy GET routes that return composite order items as JSON. The first finds the
 * caller's session from the "me" query value, then chooses a lookup from the session's active
 * level detail id. An id of -125 or any id at or below -5000 is looked up by table name, and any
 * other id by table id.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Nancy;

namespace PrisaLor.Module
{
    public sealed class CompositeOrderItemRestModule : NancyModule
    {
        public CompositeOrderItemRestModule()
        {
            Get("GetCompositeOrderItems", async _ =>
            {
                // Every double quote and forward slash is removed before matching, so "\"ab/c\""
                // becomes "abc".
                var sessionId = ((string) Request.Query["me"].Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any(x => x.SessionId.Equals(sessionId))
                    ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId))
                    : null;
                // An unknown session id gets an empty 400 response, and no item lookup runs.
                if (session == null)
                    return new Response {StatusCode = HttpStatusCode.BadRequest};
                List<CompositeOrderItem> items;
                if (session.ActiveLevelDetail.Id == -125)
                {
                    items = await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableName(session.ActiveLevelDetail.Name);
                    return Response.AsJson(items);
                }

                // For example, -6000 is looked up by name here, while -4999 falls through to the
                // lookup by id.
                if (session.ActiveLevelDetail.Id <= -5000)
                {
                    items = await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableName(session.ActiveLevelDetail.Name);
                    return Response.AsJson(items);
                }
                
                var compositeOrderItems =
                    await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(
                        session.ActiveLevelDetail.Id);
                return Response.AsJson(compositeOrderItems);
            });

            // This route reads no session and returns every composite order item.
            Get("GetAllCompositeOrders", async _ => Response.AsJson(await CompositeOrderItemModule.GetAllCompositeOrderItems()));
        }
    }
}
