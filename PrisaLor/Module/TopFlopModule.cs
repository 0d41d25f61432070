/*
 * Serves the top/flop report pages and their JSON data. The page routes look up a session by the
 * cleaned "me" query value in SessionDispatcher.Sessions. The data routes instead ask
 * SessionDispatcher.GetSession for the current module. Either way, a missing session yields a 400
 * response. Report data comes from TopFlopReportModule: the GET routes pass zeros for all three
 * arguments, while the POST filter routes bind a TopReportModel and pass its start and end dates
 * as millisecond epochs plus its Count.
 */
using PrisaLor.Model;
using LorsaLio.Module;
using LorsaLio.Utility;
using Nancy;
using Nancy.ModelBinding;
using System;
using System.Linq;
using IxnoNo;

namespace PrisaLor.Module
{
    public sealed class TopFlopModule : NancyModule
    {
        #region Routine
        public TopFlopModule()
        {
            Get("/TopFlopReport", _ =>
            {
                // Quotes and forward slashes are removed before matching, so a value sent as
                // "abc/" compares as abc.
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/","");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // The cast to object lets the view and the Response share one conditional type.
                return session != null ? (object)View["TopFlopReport"] : new Response{StatusCode = HttpStatusCode.BadRequest};

            });

            Get("/TopFlopReportBlank", _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                return session != null ? (object)View["TopFlopReportBlank"] : new Response { StatusCode = HttpStatusCode.BadRequest };

            });

            Get("/TopReportVm", async _ => HasSession() ? Response.AsJson(await TopFlopReportModule.GetTopModel(0,0,0)) : new Response { StatusCode = HttpStatusCode.BadRequest });
            Get("/FlopReportVm", async _ => HasSession() ? Response.AsJson(await TopFlopReportModule.GetFlopModel(0,0,0)) : new Response { StatusCode = HttpStatusCode.BadRequest });

            Post("/FilterTop",async _=>
            {
                if (!HasSession()) return new Response { StatusCode = HttpStatusCode.BadRequest };
                // Binding fills the model from the request; its date strings go to DateTime.Parse,
                // which throws if they cannot be parsed.
                var filDate = this.Bind<TopReportModel>();
                return Response.AsJson(await TopFlopReportModule.GetTopModel(DateTime.Parse(filDate.ReturnStartDate).ToMillisecondEpoch(),DateTime.Parse(filDate.ReturnEndDate).ToMillisecondEpoch(),filDate.Count));

            });
            Post("/FilterFlop", async _ =>
            {
                if (!HasSession()) return new Response { StatusCode = HttpStatusCode.BadRequest };
                var filDate = this.Bind<TopReportModel>();
                return Response.AsJson(await TopFlopReportModule.GetFlopModel(DateTime.Parse(filDate.ReturnStartDate).ToMillisecondEpoch(), DateTime.Parse(filDate.ReturnEndDate).ToMillisecondEpoch(), filDate.Count));

            });

        }

        /// <summary>
        /// Unlike the page routes, this asks SessionDispatcher for the session tied to this module
        /// rather than reading the query.
        /// </summary>
        private bool HasSession()
        {
            return SessionDispatcher.GetSession(this) != null;
        }
        #endregion Routine
    }
}
