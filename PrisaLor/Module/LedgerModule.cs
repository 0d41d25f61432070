/*
 * Serves the ledger pages and answers ledger queries over a time span. Two GET routes return views
 * and one passes zeros and an empty string to DrawerPullHelpers.GetLedger. The two POST routes
 * turn either a pair of posted date strings or a numbered preset into millisecond epoch bounds for
 * DrawerPullHelpers.GetLedgerByDates. The module keeps no state, so each request computes its
 * bounds from its body and the current local time.
 */
using System;
using System.Linq;
using PrisaLor.Model;
using LorsaLio.Module;
using LorsaLio.Utility;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;

namespace PrisaLor.Module
{
    public sealed class LedgerModule : NancyModule
    {
        public LedgerModule()
        {
            Get("/Ledger", _ => View["Ledger"]);
            Get("/LedgerBlank", _ => View["LedgerBlank"]);

            Get("/LedgerVm", async o => await DrawerPullHelpers.GetLedger(0L, 0L, ""));

            Post("/dynamicLedgerLookup", async _ =>
            {
                // The body must be a JSON array whose first two strings are the start and end.
                // Text that DateTime.Parse cannot read throws, and so does an array shorter than
                // two. Neither is caught here.
                var strings = this.Bind<string[]>();

                return await DrawerPullHelpers.GetLedgerByDates(
                    DateTime.Parse(strings[0]).ToMillisecondEpoch(),
                    DateTime.Parse(strings[1]).ToMillisecondEpoch());
            });
            Post("/staticLedgerLookup", _ =>
            {
                var variant = this.Bind<int>();

                try
                {
                    long from;
                    long to;

                    // Variants 0 to 2 take the bounds of the current day, month and year. Variants
                    // 3 to 5 first step DateTime.Now back one day, month or year, so 4 yields the
                    // previous month's bounds. Any other number behaves like 0.
                    switch (variant)
                    {
                        case 0:
                            from = DateTime.Now.StartOfDay().ToMillisecondEpoch();
                            to = DateTime.Now.EndOfDay().ToMillisecondEpoch();
                            break;
                        case 1:
                            from = DateTime.Now.StartOfMonth().ToMillisecondEpoch();
                            to = DateTime.Now.EndOfMonth().ToMillisecondEpoch();
                            break;
                        case 2:
                            from = DateTime.Now.StartDayOfYear().ToMillisecondEpoch();
                            to = DateTime.Now.EndOfYear().ToMillisecondEpoch();
                            break;
                        case 3:
                            from = DateTime.Now.AddDays(-1).StartOfDay().ToMillisecondEpoch();
                            to = DateTime.Now.AddDays(-1).EndOfDay().ToMillisecondEpoch();
                            break;
                        case 4:
                            from = DateTime.Now.AddMonths(-1).StartOfMonth().ToMillisecondEpoch();
                            to = DateTime.Now.AddMonths(-1).EndOfMonth().ToMillisecondEpoch();
                            break;
                        case 5:
                            from = DateTime.Now.AddYears(-1).StartDayOfYear().ToMillisecondEpoch();
                            to = DateTime.Now.AddYears(-1).EndOfYear().ToMillisecondEpoch();
                            break;
                        default:
                            from = DateTime.Now.StartOfDay().ToMillisecondEpoch();
                            to = DateTime.Now.EndOfDay().ToMillisecondEpoch();
                            break;
                    }

                    return DrawerPullHelpers.GetLedgerByDates(from, to);
                }
                catch (Exception)
                {
                    // An exception while the bounds are built makes the handler return null in
                    // place of a ledger result.
                    return null;
                }
            });

        }
    }
}
