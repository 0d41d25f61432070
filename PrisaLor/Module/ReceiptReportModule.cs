/*
 * Serves receipt report pages and data to callers whose "me" query value names a known session.
 * View routes strip quotes and slashes from that value, look it up in SessionDispatcher.Sessions,
 * and refuse when nothing matches. Date-range results take two calls: POST /ReceiptDateLookup
 * computes receipts into the static ResponseModel list, then GET /ReceiptResponseData returns what
 * that list holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrisaLor.Model;
using LorsaLio.Utility;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class ReceiptReportModule : NancyModule
    {
        public ReceiptReportModule()
        {
            Get("/ReceiptReport", _ =>
            {
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // On an empty session list this yields null without scanning; otherwise it yields
                // the first session whose id equals the cleaned value, or null when none does.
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

                return View["ReceiptReport"];
            });

            Get("/ReceiptReportBlank", _ =>
            {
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

                return View["ReceiptReportBlank"];
            });

            Get<ReceiptReportModel[]>("/ReceiptReportVm",
                async _ =>
                {
                    var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                    var session = SessionDispatcher.Sessions.Any()
                        ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                        : null;

                    if (session == null)
                    {
                        // A missing session yields an empty array rather than an error status.
                        return new ReceiptReportModel[0];
                    }

                    // Passes 0 for both epoch bounds, unlike the date lookup, which passes real
                    // bounds.
                    return await ReceiptHelpers.ReceiptDataCreator(0, 0);
                });

            Post<bool>("/ReceiptDateLookup", async _ =>
            {
                var model = this.Bind<ReceiptReportModel>();

                // Each date goes through DateTime.Parse and then a millisecond epoch; an
                // unparsable date throws before ResponseModel is replaced.
                ResponseModel = (await ReceiptHelpers.ReceiptDataCreator(
                        DateUtility.ToMillisecondEpoch(DateTime.Parse(model.ReturnStartDate)),
                        DateUtility.ToMillisecondEpoch(DateTime.Parse(model.ReturnEndDate))))
                    .ToList();

                return true;
            });

            // Returns the latest lookup's rows, shared by all callers because the field is static;
            // it is empty until a lookup has run.
            Get<ReceiptReportModel[]>("/ReceiptResponseData", _ => { return ResponseModel.ToArray(); });
        }

        public static List<ReceiptReportModel> ResponseModel = new List<ReceiptReportModel>();
    }
}
