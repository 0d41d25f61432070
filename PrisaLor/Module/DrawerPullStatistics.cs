/*
 * Serves a Nancy web module for drawer-pull statistics: one page route, lookups that return
 * drawer-pull models for a date range, a receipt-print preview, and several DATEV export routes
 * that write files and return a relative download path. Each route except the page route and the
 * final print route first calls HasSession; export routes also pass an online license check before
 * touching data. Date ranges travel as millisecond epochs into
 * DrawerPullHelpers.GetDrawerPullByDates, and the resulting models' receipt numbers then select
 * receipts or feed report generators. The three CSV routes share one fixed folder and file name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Export.Datev;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using static IxnoNo.Wrappers.ReportContainer;
using Nancy;
using Nancy.ModelBinding;
using DateUtility = LorsaLio.Utility.DateUtility;

namespace PrisaLor.Module
{
    /// <summary>
    /// Registers every route in its constructor, as Nancy modules do;
    /// PrepareZPaymentForReceiptPrint is a public helper not wired to any route here.
    /// </summary>
    public sealed class DrawerPullStatistics : NancyModule
    {
        public DrawerPullStatistics()
        {
            // Gates the statistics page on a session id passed in the query string rather than on
            // HasSession.
            Get("/DrawerPullStatistics", _ =>
            {
                // Reads the query value "me" and strips double quotes and slashes, so a value sent
                // as "\"abc/\"" becomes abc before matching against stored session ids.
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // The Any() check returns null early on an empty session list; FirstOrDefault
                // alone would also yield null there, so both paths lead to the BadRequest below.
                var curSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;
                if (curSession == null)
                {
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                }
                return View["DrawerPullStatistics"];
            });
            
            // Returns the full drawer-pull list with the arguments 0, 0 and "" as given; without a
            // session it answers with a completed task holding null instead of an error status.
            Get<DrawerPullModel[]>("/drawerPullStatisticVm", _ => HasSession() ? DrawerPullHelpers.GetDrawerPull(0, 0, "") : Task.FromResult<DrawerPullModel[]>(null));
            
            // Maps a preset number posted in the body to a calendar range relative to the server's
            // local clock and returns the pulls inside it.
            Post<DrawerPullModel[]>("/staticLookup", _ =>
            {
                if (!HasSession())
                {
                    return Task.FromResult<DrawerPullModel[]>(null);
                }
                // The body binds to a plain int; presets run 0 to 5 and any other value falls to
                // the default, which repeats preset 0 (today).
                var variant = this.Bind<int>();
                try
                {
                    // Both bounds come from the same DateTime.Now call chain, so start is always
                    // the first and end the last moment of one unit (day, month or year).
                    long end, start;
                    switch (variant)
                    {
                        case 0:
                            start = DateTime.Now.StartOfDay().ToMillisecondEpoch();
                            end = DateTime.Now.EndOfDay().ToMillisecondEpoch();
                            break;
                        case 1:
                            start = DateTime.Now.StartOfMonth().ToMillisecondEpoch();
                            end = DateTime.Now.EndOfMonth().ToMillisecondEpoch();
                            break;
                        case 2:
                            start = DateTime.Now.StartDayOfYear().ToMillisecondEpoch();
                            end = DateTime.Now.EndOfYear().ToMillisecondEpoch();
                            break;
                        case 3:
                            start = DateTime.Now.AddDays(-1).StartOfDay().ToMillisecondEpoch();
                            end = DateTime.Now.AddDays(-1).EndOfDay().ToMillisecondEpoch();
                            break;
                        // On 15 March this covers 1 February to the end of February; AddMonths
                        // clamps the day, so on 31 March it still lands in February.
                        case 4:
                            start = DateTime.Now.AddMonths(-1).StartOfMonth().ToMillisecondEpoch();
                            end = DateTime.Now.AddMonths(-1).EndOfMonth().ToMillisecondEpoch();
                            break;
                        case 5:
                            start = DateTime.Now.AddYears(-1).StartDayOfYear().ToMillisecondEpoch();
                            end = DateTime.Now.AddYears(-1).EndOfYear().ToMillisecondEpoch();
                            break;
                        default:
                            start = DateTime.Now.StartOfDay().ToMillisecondEpoch();
                            end = DateTime.Now.EndOfDay().ToMillisecondEpoch();
                            break;
                    }
                    // The helper's task is returned directly, not awaited, so the catch below only
                    // handles exceptions raised while computing the range or starting the call.
                    return DrawerPullHelpers.GetDrawerPullByDates(start, end);
                }
                catch (Exception)
                {
                    return null;
                }
            });
            
            // Takes a two-element string array [start, end] and parses both with the server's
            // current culture before converting to epoch milliseconds.
            Post<DrawerPullModel[]>("/dynamicLookup", async _ =>
            {
                if (!HasSession())
                {
                    return null;
                }
                // Fewer than two elements makes dates[1] throw; unparsable text makes
                // DateTime.Parse throw, and nothing here catches either.
                var dates = this.Bind<string[]>();
                return await DrawerPullHelpers.GetDrawerPullByDates(DateTime.Parse(dates[0]).ToMillisecondEpoch(),
                    DateTime.Parse(dates[1]).ToMillisecondEpoch());
            });

            // Builds a printable statistic receipt for the posted range and returns it with the
            // default printer's handle so the caller can send it to that printer.
            Post<Response>("/dynamicLookupPreview", async (_) =>
            {
                if (!HasSession())
                {
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                }
                var dates = this.Bind<string[]>();
                // Unlike the other routes, this one parses the incoming dates with the invariant
                // culture, while the model's own date strings below are parsed with the current
                // culture.
                DrawerPullModel[] drawerPullModel = await DrawerPullHelpers.GetDrawerPullByDates(DateTime.Parse(dates[0], CultureInfo.InvariantCulture).ToMillisecondEpoch(),
                    DateTime.Parse(dates[1], CultureInfo.InvariantCulture).ToMillisecondEpoch());
                // Only the first pull in the result is used; its dates and receipt-number span
                // become a DrawerPull with the user name "Remote" and -1 for report number, id and
                // user id. An empty result makes drawerPullModel[0] throw.
                var preview = await LorsaLio.Module.DrawerPullModule.PrintStatisticReceipt(new DrawerPull
                {
                    StartDate = DateTime.Parse(drawerPullModel[0].StartDate).ToMillisecondEpoch(),
                    EndDate = DateTime.Parse(drawerPullModel[0].EndDate).ToMillisecondEpoch(),
                    StartBonNumber = drawerPullModel[0].StartReceiptNumber,
                    EndBonNumber = drawerPullModel[0].EndReceiptNumber,
                    UserName = "Remote",
                    ReportNumber = -1,
                    Id = -1,
                    UserId = -1
                });
                
                // Looks up the default printer id from the shared session's configuration, not
                // from the requesting session.
                var winHandle = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle;

                var payload = new PrintRequest
                    {PrinterName = winHandle, Payload = preview};
                return Response.AsJson(payload);
            });

            // Exports receipts for the range as a DATEV ledger file, zips it, and returns the
            // zip's relative download path.
            Post("/ExportStatisticsLedger", async _ =>
            {
                if (!HasSession())
                {
                    return HttpStatusCode.BadRequest;
                }
                // Binding to string[] relies on Bind's implicit conversion; dates[0] and dates[1]
                // are start and end as in the other routes.
                string[] dates = this.Bind();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    // A failed license check returns null, so the caller gets no path and no file
                    // is written.
                    return null;
                }

                DrawerPullModel[] drawerPullModel = await DrawerPullHelpers.GetDrawerPullByDates(DateTime.Parse(dates[0]).ToMillisecondEpoch(),
                    DateTime.Parse(dates[1]).ToMillisecondEpoch());
                
           
                // Receipts are selected by number from the first pull's start number to the last
                // pull's end number, assuming the result is ordered by time; an empty result makes
                // First() throw before the try block.
                IEnumerable<Receipt> receipts = await ReceiptModule.GetReceiptsByNumbersAsync(drawerPullModel.First().StartReceiptNumber, drawerPullModel.Last().EndReceiptNumber);
                try
                {
                    var export = new ExportToDatev(SessionDispatcher.SharedSession.CurrentConfig);
                    // The file-name stamp uses hh, a 12-hour hour, while the timestamp passed to
                    // the export on the next line uses HH, a 24-hour hour.
                    string filename = "StatistikBelegDaten" + DateTime.Now.ToString("yyyy-MM-ddThhmmss");
                    string path = export.CreateLedgerExport(receipts, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), filename);
                    // The zip is named after the path returned by CreateLedgerExport plus ".zip",
                    // while the returned download path is built from the file name alone.
                    CompressionUtility.CreateSample(path + ".zip", null, path);
                    return "user/downloads/" + filename + ".zip";
                }
                catch (Exception)
                {
                    // Export failures are written to the console and reported as status 500; the
                    // exception detail is discarded.
                    Console.WriteLine("Export failed!");
                    return HttpStatusCode.InternalServerError;
                }
            });
            
             // Same flow as the ledger export, but produces receipt/invoice data through
             // GenerateReceiptExport, which also takes the shared session's tax rates.
             Post("/ExportStatisticsInvoices", async _ =>
             {
                 if (!HasSession())
                 {
                     return HttpStatusCode.BadRequest;
                 }
                 string[] dates = this.Bind();
                 if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                 {
                     return null;
                 }

                 DrawerPullModel[] drawerPullModel = await DrawerPullHelpers.GetDrawerPullByDates(DateTime.Parse(dates[0]).ToMillisecondEpoch(),
                     DateTime.Parse(dates[1]).ToMillisecondEpoch());
                
           
                 IEnumerable<Receipt> receipts = await ReceiptModule.GetReceiptsByNumbersAsync(drawerPullModel.First().StartReceiptNumber, drawerPullModel.Last().EndReceiptNumber);
                 try
                 {
                     var export = new ExportToDatev(SessionDispatcher.SharedSession.CurrentConfig);
                     string filename = "StatistikRechnungsDaten" + DateTime.Now.ToString("yyyy-MM-ddThhmmss");
                     string path = export.GenerateReceiptExport(receipts, SessionDispatcher.SharedSession.TaxRates, filename);
                     // Drops the last character of the returned path before appending ".zip"; for
                     // a path ending in a separator, ".../X/" becomes ".../X.zip".
                     CompressionUtility.CreateSample(path.Substring(0, path.Length - 1) + ".zip", null, path);
                     return "user/downloads/" + filename + ".zip";
                 }
                 catch (Exception)
                 {
                     Console.WriteLine("Export failed!");
                     return HttpStatusCode.InternalServerError;
                 }
             });

            // Builds a DATEV booking-batch CSV from sold products in the range, not from drawer
            // pulls, and writes it into a fixed folder under the user's Personal folder.
            Post<string>("ExportCsvStatisticsLedger", async _ =>
            {
                if (!HasSession())
                {
                    return null;
                }
                var dates = this.Bind<string[]>();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }
                // Sold products are fetched directly by the epoch range, so an empty range gives
                // an empty list instead of the First() exception in the receipt-based routes.
                List<SoldProduct> soldProducts = await PaymentModule.GetAllSoldProductsFromDates(DateTime.Parse(dates[0]).ToMillisecondEpoch(),
                    DateTime.Parse(dates[1]).ToMillisecondEpoch());

                IEnumerable<string> report = soldProducts.ToDatevCsvX(SessionDispatcher.SharedSession.CurrentConfig,
                    SessionDispatcher.SharedSession.TaxRates);

                // The three CSV routes share this file name and folder, so each export overwrites
                // the previous one and whatever else sits in the folder is zipped with it.
                const string csvFilename = "DatevBuchungstapelExport.csv";
                
                // Creates the export folder on first use; File.WriteAllLines below would fail if
                // the folder did not exist.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                      "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + 
                              "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport");
                }
                
                //Write CSV into Download Folder
                File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) +Path.DirectorySeparatorChar+ 
                                   "BlitzKasseDownloads"+Path.DirectorySeparatorChar + 
                                   "DatevBuchungstapelExport" + Path.DirectorySeparatorChar + csvFilename,report);
                //Compress
                CompressionUtility.CreateSample(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                                "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport.zip",null,Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                                                                                                                                                                   "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport");
                
                // The returned path is fixed, so concurrent exports of any of the three CSV kinds
                // refer to the same archive.
                return "user/downloads/DatevBuchungstapelExport.zip";
            });

            // Same file handling as the sold-product CSV, but the rows come from receipts selected
            // by the receipt-number span of the matching pulls.
            Post<string>("ExportCsvReceiptStatisticsLedger", async _ =>
            {
                if (!HasSession())
                {
                    return null;
                }
                var dates = this.Bind<string[]>();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }

            
                var drawerPullModel = await DrawerPullHelpers.GetDrawerPullByDates(DateTime.Parse(dates[0]).ToMillisecondEpoch(),
                    DateTime.Parse(dates[1]).ToMillisecondEpoch());
                
           
                // An empty pull result makes First() throw here, and no catch surrounds this
                // route.
                var receipts = await ReceiptModule.GetReceiptsByNumbersAsync(drawerPullModel.First().StartReceiptNumber, drawerPullModel.Last().EndReceiptNumber);

                // ToDatevCsvCompressed turns the receipts into CSV lines using the shared
                // session's configuration and tax rates.
                var report = receipts.ToDatevCsvCompressed(SessionDispatcher.SharedSession.CurrentConfig,
                    SessionDispatcher.SharedSession.TaxRates);

                const string csvFilename = "DatevBuchungstapelExport.csv";
                
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                      "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + 
                                              "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport");
                }
                
                //Write CSV into Download Folder
                File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) +Path.DirectorySeparatorChar+ 
                                   "BlitzKasseDownloads"+Path.DirectorySeparatorChar + 
                                   "DatevBuchungstapelExport" + Path.DirectorySeparatorChar + csvFilename,report);
                //Compress
                CompressionUtility.CreateSample(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                                "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport.zip",null,Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                                                                                                                                              "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport");
                
                return "user/downloads/DatevBuchungstapelExport.zip";

            });

            // Builds the CSV from a single drawer pull's aggregated data rather than from
            // individual receipts or products.
            Post<string>("ExportCsvReportStatisticsLedger", async _ =>
            {
                if (!HasSession())
                {
                    return null;
                }
                
                var dates = this.Bind<string[]>();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }

              

                var statisticPull = await DrawerPullHelpers.GetDrawerPullByDates(DateTime.Parse(dates[0]).ToMillisecondEpoch(),
                    DateTime.Parse(dates[1]).ToMillisecondEpoch());

                // Only the first pull covering the range is reported; further pulls in the result
                // are ignored, and an empty result throws here.
                var reportDrawerPull = statisticPull[0];

                var report = reportDrawerPull.ToDatevCsvExtended(SessionDispatcher.SharedSession.CurrentConfig,
                    SessionDispatcher.SharedSession.TaxRates);
                
                const string csvFilename = "DatevBuchungstapelExport.csv";
                
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                      "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport"))
                {
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + 
                                              "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport");
                }
                
                //Write CSV into Download Folder
                File.WriteAllLines(Environment.GetFolderPath(Environment.SpecialFolder.Personal) +Path.DirectorySeparatorChar+ 
                                   "BlitzKasseDownloads"+Path.DirectorySeparatorChar + 
                                   "DatevBuchungstapelExport" + Path.DirectorySeparatorChar + csvFilename,report);
                //Compress
                CompressionUtility.CreateSample(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                                "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport.zip",null,Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                                                                                                                                                              "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "DatevBuchungstapelExport");
                
                return "user/downloads/DatevBuchungstapelExport.zip";
            });
            
            Post("/printStatisticReceipt", async _ =>
            {
                return null;
            });
            
           
        }
        
        /// <summary>
        /// True when SessionDispatcher resolves a session for this module's current request; used
        /// as the gate on every data route.
        /// </summary>
        private bool HasSession()
        {
            return SessionDispatcher.GetSession(this) != null;
        }

        /// <summary>
        /// Gathers paid orders and sold products for an epoch range into a new DrawerPull; the two
        /// queries run one after the other, and start and end are stored unchanged as its dates.
        /// </summary>
        public async Task<DrawerPull> PrepareZPaymentForReceiptPrint(long start, long end, string userName) =>
            new DrawerPull
            {
                Receipts = await PaymentModule.GetAllPaidOrdersFromDates(start, end),
                SoldProducts = await PaymentModule.GetAllSoldProductsFromDates(start, end),
                StartDate = start,
                EndDate = end,
                UserName = userName
            };
    }

   
}
