/*
 * Registers Nancy routes for a level-details display: one GET serves the view, one GET triggers a
 * refresh through Startup.Detail, and a POST checks the caller's session before binding an order
 * from the request body and pushing it to every connected SignalR client.
 */
using PrisaLor.Extension;
using PrisaLor.Model;
using Nancy;
using Nancy.ModelBinding;
using System.Linq;
using Microsoft.AspNet.SignalR;

namespace PrisaLor.Module
{
    public class ActiveOrdersModule : NancyModule
    {
        public ActiveOrdersModule()
        {
            Get("/LevelDetailsDisplay", param => View["LevelDetailsDisplay"]);
            Get("/BroadcastOrdersChanged",
                param =>
                {
                    Startup.Detail.RefreshLevelDetails();
                    return 1;
                });

            Post("/NewOrder", param =>
            {
                var sessionId = ((string)Request.Query["me"].Value).Replace("\"", "")
                    .Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                // An unknown session, or one without the desk-access setting, gets a 400 response
                // and nothing is broadcast.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]) return new Response { StatusCode = HttpStatusCode.BadRequest };
                var item = this.Bind<IxnoNo.CompositeOrderItem>();

                Startup.Detail.Clients.All.AddOrder(item);

                return true;
            });
        }
    }
}
