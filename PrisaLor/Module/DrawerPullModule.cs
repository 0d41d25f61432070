/*
 * Registers a Nancy module whose HTTP routes show, run, print and export cash drawer pulls. Page
 * routes check the session id from the "me" query parameter against SessionDispatcher.Sessions.
 * JSON routes read pull markers and pull data through DrawerPullHelpers. The two execute routes
 * share the static busy flag, which keeps pulls from overlapping; one of them also sends a print
 * request to a print service on the client host. The export routes turn receipt ranges or sold
 * products into files, zip them, and return a relative download path.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Export.Datev;
using IxnoNo;
using IxnoNo.Wrappers;
using Nancy;
using HttpStatusCode = Nancy.HttpStatusCode;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;
using Newtonsoft.Json;
using BlitzKasseReceiptModule = LorsaLio.Module.ReceiptModule;
using PrinterDriversModule = LorsaLio.Module.PrinterDriversModule;
using SharedDrawerPullModule = LorsaLio.Module.DrawerPullModule;
using DrawerPullModel = IxnoNo.Wrappers.ReportContainer.DrawerPullModel;
using DrawerPullDisplay = IxnoNo.Wrappers.ReportContainer.DrawerPullDisplay;
using LorsaLio.Module;
using LorsaLio.Utility;

namespace PrisaLor.Module
{
    /// <summary>
    /// Nancy module with every drawer-pull route; the only state it holds itself is the static busy
    /// flag.
    /// </summary>
    public sealed class DrawerPullModule : NancyModule
    {
        /// <summary>
        /// Every route is registered in the constructor, so Nancy builds the route table when it
        /// creates the module.
        /// </summary>
        public DrawerPullModule()
        {
            Get("/DrawerPull", _ =>
            {
                // Strips quotes and slashes from the raw "me" value, so a query value of "abc/"
                // wrapped in quotes becomes abc before the lookup.
                string sessionId = Request.Query.me.Value.Replace("\"", "").Replace("/", "");
                // Needs an exact, case-sensitive match with an existing session id; an unknown or
                // empty id gets 400 Bad Request.
                if (SessionDispatcher.Sessions.Any(x => x.SessionId.Equals(sessionId)) == false)
                {
                    return new Response {StatusCode = HttpStatusCode.BadRequest};
                }
                return View["DrawerPulls"];
            });

            // Returns an embedded HTML page with the caller's session id written into it, so the
            // page can send it back on later calls.
            Get("/DrawerPullSingle", _ =>
            {
                string sessionId = Request.Query.me.Value.Replace("\"", "").Replace("/", "");
                if (SessionDispatcher.Sessions.Any(x => x.SessionId.Equals(sessionId)) == false)
                {
                    return new Response {StatusCode = HttpStatusCode.BadRequest};
                }

                var assembly = Assembly.GetExecutingAssembly();
                // The resource name is built from the assembly name, so an assembly named PrisaLor
                // reads PrisaLor.Views.DrawerPullSingle.html.
                var resourceName = $"{assembly.GetName().Name}.Views.DrawerPullSingle.html";
                using Stream stream = assembly.GetManifestResourceStream(resourceName) ?? throw new InvalidOperationException();
                using var reader = new StreamReader(stream);
                var result = reader.ReadToEnd();
                //Create byte[] of response:
                byte[] toReturn = Encoding.UTF8.GetBytes(result.Replace("placeholder", sessionId));

                //Instantiate Nancy Response:
                return new Response
                {
                    ContentType = "text/html",
                    Contents = s => s.Write(toReturn, 0, toReturn.Length)
                };
            });

            // Serves the print view without reading any query or route value.
            Get<Negotiator>("/DrawerPullPrintPreview", param =>
            {
                return View["DrawerPullPrint"];
            });

            Get<Response>("/DrawerPullPrintData/{reportNumber}", async param =>
            {
                var pullData = await DrawerPullHelpers.GetAllPullMarkers();

                // int.Parse throws on a non-numeric report number, and First throws when no marker
                // carries that number.
                var entry = pullData.First(x => x.DrawerPullNumber == int.Parse(param.reportNumber));
                // The marker supplies the start receipt, end receipt and date that GetDrawerPull
                // needs to rebuild that pull.
                return Response.AsJson(await DrawerPullHelpers.GetDrawerPull(entry.StartReceiptNumber, entry.EndReceiptNumber, entry.PullDate));
            });

            Get<Response>("/DrawerPullVm", async _ =>
            {
                // Called with zero receipt numbers and an empty date, the same arguments the
                // execute routes use to fetch the result after a pull.
                return Response.AsJson(await DrawerPullHelpers.GetDrawerPull(0, 0, ""));
            });

            Get<Response>("/ExpressPulls", async param =>
            {
                return Response.AsJson(await DrawerPullHelpers.GetExpressMarkers());
            });

            Get<Response>("/ExecutePullWithoutPrint", async _ =>
            {
                // When Program.Active is false the route returns null before the session is even
                // checked.
                if (!Program.Active) return null;
                string sessionId = Request.Query.me.Value.Replace("\"", "").Replace("/", "");
                // Resolves the session object, or null when no session has this id; the second
                // scan runs only after Any finds a match.
                var session = SessionDispatcher.Sessions.Any(x => x.SessionId.Equals(sessionId)) ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response {StatusCode = HttpStatusCode.BadRequest};
                }

                // A pull already running on either execute route makes this request return null at
                // once instead of starting a second pull.
                if (busy) return null;
                try
                {
                    // The flag is set before the first await, so a request that arrives during the
                    // pull sees it.
                    busy = true;
                    // The pull runs under the session's ActiveUser, but the start-cash receipt
                    // below is booked under its SessionUser.
                    await DrawerPullHelpers.ExecutePull(session.ActiveUser);
                    // A nonzero configured start cash is booked as a cash-in receipt right after
                    // the pull; a zero amount books no receipt.
                    if (SessionDispatcher.SharedSession.CurrentConfig.StartCashInDrawer != 0f)
                    {
                        await BlitzKasseReceiptModule.InsertInputOutputReceiptAsync(SessionDispatcher.SharedSession.CurrentConfig.StartCashInDrawer, "Einlage: Startkassenbestand", session.SessionUser);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    // Reset in finally so that a failed pull, whose exception is discarded above,
                    // does not block every later pull.
                    busy = false;
                }
                // The result is fetched even when the pull threw, so the caller always receives
                // the current GetDrawerPull data.
                var pull = await DrawerPullHelpers.GetDrawerPull(0, 0, "");
                return Response.AsJson(pull);
            });

            // Builds, but does not send, the print request for an already closed pull; the caller
            // receives it as JSON.
            Post<Response>("/GetPullPrintPreview", async _ =>
            {
                // Only ReportNumber from the bound body is used; the whole model is replaced by
                // freshly loaded data below.
                var drawerPull = this.Bind<DrawerPullModel>();
                // The default printer is always looked up, even when the configured drawer-pull
                // printer replaces it on the next lines.
                string printer = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle;
                var entry = (await DrawerPullHelpers.GetAllPullMarkers()).First(x => x.DrawerPullNumber == drawerPull.ReportNumber);

                drawerPull = (await DrawerPullHelpers.GetDrawerPull(entry.StartReceiptNumber, entry.EndReceiptNumber, entry.PullDate))[0];
                if (SessionDispatcher.SharedSession.CurrentConfig.UseDrawerPullPrinter) printer = SessionDispatcher.SharedSession.CurrentConfig.DrawerPullPrinter;

                // Both return dates become millisecond epochs; DateTime.Parse throws on a missing
                // or unparseable date.
                var nullStart = DateUtility.ToMillisecondEpoch(DateTime.Parse(drawerPull.ReturnStartDate));
                var nullEnd = DateUtility.ToMillisecondEpoch(DateTime.Parse(drawerPull.ReturnEndDate));
                // Equal bounds widen the range to start at epoch zero; for example 5000 and 5000
                // become 0 to 5000.
                if (nullStart == nullEnd) nullStart = 0;

                // Only the first entry of the created report data is passed on to the receipt.
                var pressReport = await PressProductModule.ReportDataCreator(nullStart, nullEnd);
                var reportNm = drawerPull.ReportNumber.ToString();

                var config = await ConfigModule.GetHandicappedSettings(SessionDispatcher.SharedSession.CurrentConfig);
                // Passes the starting money from the adjusted settings and the report data; the
                // execute and print routes pass 0 and null instead.
                var payload = await SharedDrawerPullModule.PrintDrawerPullReceipt(reportNm,config.StartingMoney, pressReport[0]);
                var request = new PrintRequest { PrinterName = printer, Payload = payload };
                return Response.AsJson(request);
            });

            // Does the same as ExecutePullWithoutPrint, then also prints the new pull and writes a
            // log entry.
            Get<Response>("/ExecutePull", async _ =>
            {
                if (!Program.Active) return null;
                string sessionId = Request.Query.me.Value.Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any(x => x.SessionId.Equals(sessionId)) ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response {StatusCode = HttpStatusCode.BadRequest};
                }

                if (busy) return null;
                try
                {
                    busy = true;
                    await DrawerPullHelpers.ExecutePull(session.ActiveUser);
                    if(SessionDispatcher.SharedSession.CurrentConfig.StartCashInDrawer != 0f)
                    {
                        await BlitzKasseReceiptModule.InsertInputOutputReceiptAsync(SessionDispatcher.SharedSession.CurrentConfig.StartCashInDrawer, "Einlage: Startkassenbestand", session.SessionUser);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
                finally
                {
                    busy = false;
                }
                var pull = await DrawerPullHelpers.GetDrawerPull(0, 0, "");
                // The whole print step sits in one try, so any printing failure is only written to
                // the console and the pull is still logged and returned.
                try
                {
                    string printer = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle;
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseDrawerPullPrinter) printer = SessionDispatcher.SharedSession.CurrentConfig.DrawerPullPrinter;
                    // The receipt for the new pull is built from the report number of the first
                    // entry of the result.
                    var request = new PrintRequest { PrinterName = printer, Payload = await SharedDrawerPullModule.PrintDrawerPullReceipt(pull[0].ReportNumber.ToString(), 0f, null) };
                    // Starts from the configured LocalPrint value; a "local" query value such as
                    // "true" overrides it, and a missing or unparseable value leaves it unchanged.
                    var localPrint = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;
                    try
                    {
                        localPrint = bool.Parse(Request.Query.local.Value.Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                    }

                    // Local printing targets this machine; otherwise the caller's own address is
                    // used, with the IPv6 loopback rewritten to localhost.
                    var hostAddress = localPrint ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");
                    // The print service is expected on a fixed port and path on the chosen host.
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + hostAddress + ":8005/print");
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";
                    using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        // Writes the print request as JSON; closing the writer completes the
                        // request body before GetResponse sends it.
                        streamWriter.Write(JsonConvert.SerializeObject(request));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                    // Reading the response waits for the print service to finish; the body is
                    // thrown away, and a missing response throws, which the catch below handles.
                    using (var streamReader = new StreamReader((httpWebRequest.GetResponse() as HttpWebResponse)?.GetResponseStream() ?? throw new InvalidOperationException()))
                    {
                        streamReader.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Printing report on " + Request.UserHostAddress + " failed : " + e);
                }
                // The log records the report number and the taxed sum joined by an underscore;
                // this runs whether or not printing succeeded.
                LogModule.SaveLog(new LogEntry { Comment = "DRAWER-PULL_EXECUTE", EntryType = "110", OriginalValue = "", ChangedValue = pull[0].ReportNumber + "_" + pull[0].SumTaxed });

                return Response.AsJson(pull);
            });

            // Looks up a pull by the receipt range and date in the body and returns the helper's
            // task for Nancy to complete.
            Post<DrawerPullModel[]>("/PullLookup", _ =>
            {
                DrawerPullDisplay data = this.Bind<DrawerPullDisplay>();
                return DrawerPullHelpers.GetDrawerPull(data.StartReceiptNumber, data.EndReceiptNumber, data.PullDate);
            });

            // Reprints a given pull. Unlike ExecutePull, it has no try block, so a print failure
            // propagates, and it always targets the caller's address.
            Post<bool>("/PrintPullReceipt", async _ =>
            {
                var data = this.Bind<DrawerPullModel>();
                string printer = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle;
                if (SessionDispatcher.SharedSession.CurrentConfig.UseDrawerPullPrinter) printer = SessionDispatcher.SharedSession.CurrentConfig.DrawerPullPrinter;
                // Only ReportNumber from the body is used; starting money is 0 and no report data
                // is attached.
                var request = new PrintRequest { PrinterName = printer, Payload = await SharedDrawerPullModule.PrintDrawerPullReceipt(data.ReportNumber.ToString(),0, null) };

                var httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") + ":8005/print");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(request));
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                using (var streamReader = new StreamReader((httpWebRequest.GetResponse() as HttpWebResponse)?.GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }
                // Logged and answered true only after the print service has replied.
                LogModule.SaveLog(new LogEntry { Comment = "DRAWER-PULL_PRINT", EntryType = "110", OriginalValue = "", ChangedValue = data.ReportNumber.ToString() });
                return true;
            });

            // Builds a ledger export for the body's receipt range, zips it and returns the
            // download path; unlike the other export routes it does not check a license.
            Post("/ExportLedger", async _ =>
            {
                var fromJson = this.Bind<DrawerPullModel>();
                // Receipts are loaded outside the try, so a failure here is not turned into a 500
                // response.
                var receipts = await BlitzKasseReceiptModule.GetReceiptsByNumbersAsync(fromJson.StartReceiptNumber, fromJson.EndReceiptNumber);
                try
                {
                    var exporter = new ExportToDatev(SessionDispatcher.SharedSession.CurrentConfig);
                    // The file name carries the report number, so report 7 gives ZBerichtNo7 and a
                    // returned path of user/downloads/ZBerichtNo7.zip.
                    var downloadedFile = "ZBerichtNo" + fromJson.ReportNumber;
                    // The closing date is the server's current local time in ISO-like format, not
                    // a date from the pull.
                    var path = exporter.CreateLedgerExport(receipts, reportClosingDate: DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"), reportNo: downloadedFile);
                    CompressionUtility.CreateSample(path + ".zip", null, path);
                    return "user/downloads/" + downloadedFile + ".zip";
                }
                catch (Exception)
                {
                    Console.WriteLine("Export failed!");
                    // Any failure during export or zipping answers 500, with only a fixed console
                    // message.
                    return HttpStatusCode.InternalServerError;
                }
            });

            Post("/ExportInvoices", async _ =>
            {
                var fromJson = this.Bind<DrawerPullModel>();
                // Without a valid license the route returns null and nothing is exported.
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }
                var receipts = await BlitzKasseReceiptModule.GetReceiptsByNumbersAsync(fromJson.StartReceiptNumber, fromJson.EndReceiptNumber);
                try
                {
                    var exporter = new ExportToDatev(SessionDispatcher.SharedSession.CurrentConfig);
                    var downloadedFile = "ZBerichtNo" + fromJson.ReportNumber + "Rechnungen";
                    var path = exporter.GenerateReceiptExport(receipts, SessionDispatcher.SharedSession.TaxRates, downloadedFile);
                    // Drops the last character of the returned path and appends .zip, so a
                    // returned path of dir/name/ becomes dir/name.zip.
                    var compressionPath = path.Substring(0, path.Length - 1) + ".zip";
                    // The folder to compress is the zip path with ".zip" removed, and Replace
                    // removes every occurrence of that text.
                    CompressionUtility.CreateSample(compressionPath, null, compressionPath.Replace(".zip", ""));
                    return "user/downloads/" + downloadedFile + ".zip";
                }
                catch (Exception)
                {
                    Console.WriteLine("Export failed!");
                    return HttpStatusCode.InternalServerError;
                }
            });

            // Exports products sold between the body's StartDate and EndDate as CSV lines; the
            // route path has no leading slash.
            Post<string>("ExportCsvLedger", async parameter =>
            {
                var fromJson = this.Bind<DrawerPullModel>();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }
                var products = (await LorsaLio.Module.PaymentModule.GetAllSoldProductsFromDates(DateUtility.ToMillisecondEpoch(DateTime.Parse(fromJson.StartDate)), DateUtility.ToMillisecondEpoch(DateTime.Parse(fromJson.EndDate)))).ToDatevCsvX(SessionDispatcher.SharedSession.CurrentConfig, SessionDispatcher.SharedSession.TaxRates);
                // All three CSV routes write the same file name in the same folder under the
                // user's Personal folder, so each export overwrites the last one.
                var path = "ZBuchungstapelExport.csv";
                // The target folder is created only when it is missing.
                if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport"))
                {
                    Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport");
                }
                File.WriteAllLines(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport" + Path.DirectorySeparatorChar + path, products);
                // Zips the whole export folder into a zip file next to it.
                CompressionUtility.CreateSample(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport.zip", null, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport");
                // The returned path is the same for every request and every CSV route.
                return "user/downloads/ZBuchungstapelExport.zip";
            });

            // Exports the receipts in the body's receipt range as compressed CSV lines.
            Post<string>("ExportCsvReceiptLedger", async parameter =>
            {
                var fromJson = this.Bind<DrawerPullModel>();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }
                var receipts = (await BlitzKasseReceiptModule.GetReceiptsByNumbersAsync(fromJson.StartReceiptNumber, fromJson.EndReceiptNumber)).ToDatevCsvCompressed(SessionDispatcher.SharedSession.CurrentConfig, SessionDispatcher.SharedSession.TaxRates);
                var path = "ZBuchungstapelExport.csv";
                if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport"))
                {
                    Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport");
                }
                File.WriteAllLines(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport" + Path.DirectorySeparatorChar + path, receipts);
                CompressionUtility.CreateSample(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport.zip", null, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport");
                return "user/downloads/ZBuchungstapelExport.zip";
            });

            // Exports the posted pull model itself, with no lookup of receipts or markers.
            Post<string>("ExportCsvPullLedger", async parameter =>
            {
                var fromJson = this.Bind<DrawerPullModel>();
                if (!await InternetLicenseCheckup.CheckDatevLicenseAsync())
                {
                    return null;
                }
                var receipts = fromJson.ToDatevCsvExtended(SessionDispatcher.SharedSession.CurrentConfig, SessionDispatcher.SharedSession.TaxRates);
                var path = "ZBuchungstapelExport.csv";
                if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport"))
                {
                    Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport");
                }
                File.WriteAllLines(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport" + Path.DirectorySeparatorChar + path, receipts);
                CompressionUtility.CreateSample(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport.zip", null, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + "ZBuchungstapelExport");
                return "user/downloads/ZBuchungstapelExport.zip";
            });
        }

        /// <summary>
        /// Static, so one flag is shared by every instance of this module and by both execute
        /// routes.
        /// </summary>
        private static bool busy;
    }
}
