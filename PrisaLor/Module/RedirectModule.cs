/*
 * Guards redirect management and forwards it to LorsaLio.Module.RedirectModule. The page route
 * checks the session from the "me" query value and its AccessToDeskIDs setting, while save and
 * delete use SessionDispatcher.HasDeskAccess instead. After each change the full redirect list is
 * fetched again and returned as JSON, so the client can redraw from a single response.
 */
using System.Collections.Generic;
using System.Linq;
using PrisaLor.Extension;
using PrisaLor.Model;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class RedirectModule : NancyModule
    {
        public RedirectModule()
        {
            Get("/ElecticEye", _ =>
            {
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // The order matters: the setting is read only after a session is found, which
                // avoids a null dereference, and Settings is indexed by the enum's integer value.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                }

                return View["ElecticEye"];
            });
            Get<List<Redirect>>("/ElecticEyes", async _ => { return await LorsaLio.Module.RedirectModule.GetAllRedirects(); });
            Post<Response>("/SaveRedirect", async _ =>
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                }

                await LorsaLio.Module.RedirectModule.SaveRedirect(this.Bind<Redirect>());
                // Reloaded after the save completes, so the returned list includes the change.
                var response = await LorsaLio.Module.RedirectModule.GetAllRedirects();
                return Response.AsJson(response,
                    HttpStatusCode.OK);
            });

            Post<Response>("/DeleteRedirect", async _ =>
            {
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                }

                await LorsaLio.Module.RedirectModule.DeleteRedirect(this.Bind<Redirect>());
                // Same pattern as saving: the returned list reflects the deletion.
                var response = await LorsaLio.Module.RedirectModule.GetAllRedirects();
                return Response.AsJson(response,
                    HttpStatusCode.OK);
            });
        }
    }
}
