/*
 * A Nancy module that serves a returns list page and returns data as JSON, with every route first
 * checking for a known session through SessionDispatcher. The page route matches the session id
 * from the "me" query value, while the other routes use GetSession(this). Date filters arrive
 * either as date strings, which are parsed and converted to millisecond epochs, or as a
 * dash-separated pair of epoch numbers in the URL.
 */
using System;
using System.Linq;
using System.Management;
using PrisaLor.Model;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using LorsaLio.Utility;

namespace PrisaLor.Module
{
    public sealed class ReturnsListModule : NancyModule
    {
        public ReturnsListModule()
        {
            Get("/ReturnsList", _ =>
            {
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // The Any() check means an empty session list gives null and a BadRequest
                // response.
                var posSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;
                if (posSession == null)
                    return new Response {StatusCode = HttpStatusCode.BadRequest};

                return View["ReturnsList"];
            });

            // Without a session this route yields null rather than BadRequest; otherwise it passes
            // zero for all three arguments.
            Get<ReturnsListModel[]>("/returnsListVm", async _ => SessionDispatcher.GetSession(this) == null ? null : await ReturnsListHelpers.ReturnsDataCreator(0, 0, 0));

            Post<Response>("/returnsDateLookup", async _ =>
            {
                if (SessionDispatcher.GetSession(this) == null)
                    return new Response {StatusCode = HttpStatusCode.BadRequest};

                var filter = this.Bind<ReturnsListModel>();

                // DateTime.Parse throws on a null or unparseable date string.
                var startDate = DateTime.Parse(filter.ReturnStartDate);
                var endDate = DateTime.Parse(filter.ReturnEndDate);
                var returnsModel =
                    await ReturnsListHelpers.ReturnsDataCreator(startDate.ToMillisecondEpoch(), endDate.ToMillisecondEpoch(), 0);

                return Response.AsJson(returnsModel);
            });

            Get<Response>("ReturnsByUser/{userId}/{dates}", async param =>
            {
                if (SessionDispatcher.GetSession(this) == null)
                    return new Response {StatusCode = HttpStatusCode.BadRequest};

                // For example, "1000-2000" gives start 1000 and end 2000; a value with no dash
                // leaves dates[1] out of range.
                string[] dates = ((string)param.dates).Split('-');
                long start = long.Parse(dates[0]);
                long end = long.Parse(dates[1]);
                int employeeId = (int)param.userId;


                var returnList = await ReturnsListHelpers.GetReturnsListAsync(start, end, employeeId);


                return Response.AsJson(returnList);

            });
        }
    }
}
