/*
 * Serves the HTTP endpoints behind receipt lookup. They list and page paid orders, build formal
 * invoice data and HTML, upload an invoice logo, reprint receipts, and book returns as reversal
 * receipts. Every route is registered in the constructor as a Nancy handler. Each handler reads
 * query or body values, gets data from PaymentModule, ReceiptModule and related modules, and
 * answers with JSON, HTML or a status code. The listing and return handlers share one captured
 * receipts list and replace it before serializing it. Return handlers run in a fixed order: check
 * the session and training mode, build the receipt, make its reversal, sign it through RKSV or the
 * TSE connector, store it, then print and log.
 */
using PrisaLor.ApplicationModule.Fiscalisation;
using PrisaLor.ApplicationModule.Fiscalisation.Tse;
using PrisaLor.Containers;
using PrisaLor.Containers.Interfaces;
using PrisaLor.Extension;
using PrisaLor.Model;
using PrisaLor.Utility;
using PrisaLor.Utility.Tse;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using IxnoNo.Wrappers;
using Nancy;
using HttpStatusCode = Nancy.HttpStatusCode;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace PrisaLor.Module
{
    /// <summary>
    /// Nancy module whose routes are all registered by its constructor; besides that it offers two
    /// static helpers that locate the entry assembly's folder.
    /// </summary>
    public sealed class LookupReceiptModule : NancyModule
    {
        /// <summary>
        /// Turns the entry assembly's CodeBase into a Uri and takes the folder of its AbsolutePath,
        /// which gives the folder the entry assembly was loaded from as a DirectoryInfo.
        /// </summary>
        public static DirectoryInfo GetExecutingDirectory()
        {
            // CodeBase is a URI string such as a file: URI, so it goes through Uri to get a plain
            // path before FileInfo can use it.
            var location = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);

            return new FileInfo(location.AbsolutePath).Directory;
        }

        /// <summary>
        /// Same lookup as GetExecutingDirectory, but returns the folder's full path as a string
        /// instead of a DirectoryInfo.
        /// </summary>
        public static string GetExecutingDirectoryName()
        {
            var location = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);

            return new FileInfo(location.AbsolutePath).Directory.FullName;
        }

        /// <summary>
        /// Registers every route of the module. The two lists declared first are captured by the
        /// handler lambdas, so all handlers of one module instance read and replace the same
        /// receipts list.
        /// </summary>
        public LookupReceiptModule()
        {
            {
                // Shared result buffer. Listing and return handlers assign a new list here and
                // then serialize it, so when a load fails a handler returns whatever the list last
                // held, which starts empty.
                List<PaidOrders> receipts = new List<PaidOrders>();
                // Pairs a stream id with a list of streamable receipts; only the LoadReceipt
                // handler reads it.
                List<KeyValuePair<int, List<IStreamable<PaidOrders>>>> streams = new List<KeyValuePair<int, List<IStreamable<PaidOrders>>>>();

                // Returns only the receipt number of the most recent paid order, as plain text.
                Get<string>("/lastReceiptId", async x =>
                {
                    return (await PaymentModule.GetLastPaidOrders()).ReceiptNumber;
                });

                // Serves the ReceiptLookup view, but only to a known session whose user has the
                // AccessToDeskIDs setting enabled.
                Get("/receiptLookup", _ =>
                {
                    // The session id comes from the query key me with every double quote and slash
                    // removed, so a value sent as "\"ab/12\"" becomes ab12.
                    string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                    // The Any check keeps First from being called on an empty session collection;
                    // with no sessions at all the result is null and the request is refused below.
                    CompositeSession currentSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;

                    // The user's Settings are indexed by the integer value of the UserSetting
                    // enum, so the flag is read by position.
                    if (currentSession == null || !currentSession.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    return View["ReceiptLookup"];
                });

                // Returns one page of paid orders, 50 per page, as a JSON array.
                Get<Response>("/getLookupReceipts", _ =>
                {
                    // Default page used when the query value is missing or not a number.
                    int pageNumber = 1;

                    try
                    {
                        // The page arrives as text, possibly quoted, so quotes and slashes are
                        // removed before int.Parse; a missing key or non-numeric text throws and
                        // is handled below.
                        int requestedPage = int.Parse(((string)Request.Query.page.Value).Replace("\"", "").Replace("/", ""));

                        // Zero and negative pages are clamped to 1, so the skip count computed
                        // below is never negative.
                        pageNumber = requestedPage < 1 ? 1 : requestedPage;
                    }
                    catch (Exception)
                    {
                        pageNumber = 1;
                    }

                    try
                    {
                        // Skips (page - 1) * 50 rows and takes 50; page 3 gives Take(100, 50).
                        // Sorting by descending Id happens only inside the fetched page, and
                        // .Result blocks until the task completes.
                        receipts = new List<PaidOrders>(PaymentModule.Take((pageNumber - 1) * 50, 50)
                            .Result.OrderByDescending(x => x.Id));
                    }
                    catch (Exception e)
                    {
                        // The exception is only written to the console, and the response then
                        // carries the unchanged contents of the shared list.
                        Console.WriteLine(e.ToString());
                    }

                    return Response.AsJson(receipts.ToArray());
                });

                // Returns every paid order as a JSON array; the shared list is reset first, so a
                // failed load answers with an empty array.
                this.Get<Response>("/AllReceipts", async x =>
                {
                    receipts = new List<PaidOrders>();

                    try
                    {
                        receipts = await PaymentModule.GetAllPaidOrders();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }

                    return Response.AsJson(receipts.ToArray());
                });

                // Hands out items of a registered stream one call at a time; an unknown stream id
                // answers 410 Gone.
                this.Get<Response>("/LoadReceipt", async _ =>
                {
                    int streamId = (int)Request.Query.streamId.Value;
                    int next = (int)Request.Query.streamId.Value;

                    if (streams.Any(x => x.Key == streamId))
                    {
                        IStreamable<PaidOrders> toReturn = streams.First(x => x.Key == streamId).Value[next];

                        // Steps over entries already flagged Send, so each call returns the first
                        // item not yet handed out.
                        while (toReturn.Send)
                        {
                            next++;
                            toReturn = streams.First(x => x.Key == streamId).Value[next];
                        }

                        toReturn.IdNext = next != streams.First(x => x.Key == streamId).Value.Count() ? next++ : -1;
                        // Flagging the item here is what makes the next call skip it.
                        toReturn.Send = true;

                        return Response.AsJson(toReturn);
                    }

                    return HttpStatusCode.Gone;
                });

                // Returns the invoice HTML template with every occurrence of the text placeholder
                // replaced by the requested receipt id; any failure, including a missing me query
                // value, answers 400.
                Get<Response>("/FormalReceipt", x =>
                {
                    string receiptId;

                    try
                    {
                        // The id is HTML-encoded after quotes and slashes are removed, so it can
                        // be inserted into the HTML template as text.
                        receiptId = WebUtility.HtmlEncode(((string)Request.Query.me.Value).Replace("\"", "").Replace("/", ""));

                        // A template under the user's Personal folder, at
                        // FenviZaSettings/Views/Invoice.html, takes priority over the copy
                        // embedded in the assembly.
                        string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                      + Path.DirectorySeparatorChar + "FenviZaSettings" + Path.DirectorySeparatorChar + "Views"
                                      + Path.DirectorySeparatorChar + "Invoice.html";

                        if (File.Exists(path))
                        {
                            string readText = File.ReadAllText(path);
                            // String.Replace swaps every occurrence of placeholder, not only the
                            // first, and the result is sent as UTF-8 bytes.
                            byte[] toReturn = Encoding.UTF8.GetBytes(readText.Replace("placeholder", receiptId));
                            return new Response
                            {
                                ContentType = "text/html",
                                Contents = s => s.Write(toReturn, 0, toReturn.Length)
                            };
                        }
                        else
                        {
                            // Fallback: the template embedded in this assembly, whose resource
                            // name is the assembly name followed by .Views.Invoice.html.
                            Assembly assembly = Assembly.GetExecutingAssembly();

                            string resourcePath = assembly.GetName().Name + ".Views.Invoice.html";

                            using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
                            {
                                // A missing resource gives a null stream; throwing here sends
                                // control to the catch, which answers 400.
                                using (StreamReader reader = new StreamReader(stream ?? throw new InvalidOperationException()))
                                {
                                    string result = reader.ReadToEnd();

                                    byte[] toReturn = Encoding.UTF8.GetBytes(result.Replace("placeholder", receiptId));

                                    return new Response
                                    {
                                        ContentType = "text/html",
                                        Contents = s => s.Write(toReturn, 0, toReturn.Length)
                                    };
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }
                });

                // Same template output as FormalReceipt, except that a missing me value falls back
                // to the number of the last paid order instead of failing. Errors while reading
                // the template are not caught here.
                this.Get<Response>("/FormalInvoice", async x =>
                {
                    // The last paid order is loaded up front so there is a receipt number even
                    // when the query value is missing.
                    string receiptId = (await PaymentModule.GetLastPaidOrders()).ReceiptNumber;

                    try
                    {
                        // Overrides the default when me is present; a missing key throws, the
                        // catch ignores it, and the default number stays.
                        receiptId = WebUtility.HtmlEncode(((string)Request.Query.me.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Same lookup order as FormalReceipt: the user-folder template first, then the
                    // embedded resource.
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                  + Path.DirectorySeparatorChar + "FenviZaSettings" + Path.DirectorySeparatorChar + "Views"
                                  + Path.DirectorySeparatorChar + "Invoice.html";

                    if (File.Exists(path))
                    {
                        string readText = File.ReadAllText(path);

                        byte[] toReturn = Encoding.UTF8.GetBytes(readText.Replace("placeholder", receiptId));

                        return new Response
                        {
                            ContentType = "text/html",
                            Contents = s => s.Write(toReturn, 0, toReturn.Length)
                        };
                    }
                    else
                    {
                        
                        Assembly assembly = Assembly.GetExecutingAssembly();

                        string resourcePath = assembly.GetName().Name + ".Views.Invoice.html";

                        using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
                        {
                            using (StreamReader reader = new StreamReader(stream ?? throw new InvalidOperationException()))
                            {
                                string result = reader.ReadToEnd();

                                byte[] toReturn = Encoding.UTF8.GetBytes(result.Replace("placeholder", receiptId));

                                return new Response
                                {
                                    ContentType = "text/html",
                                    Contents = s => s.Write(toReturn, 0, toReturn.Length)
                                };
                            }
                        }


                    }
                });

                // Builds the data behind a formal invoice: company details from the shared config,
                // customer details, line items, gross, net and tax totals, and a per-rate tax
                // breakdown, returned as a one-element JSON array.
                this.Get<Response>("/GetFormalReceipt", async _ =>
                {
                    // Loaded first as the default, so a missing or failing rnr lookup still yields
                    // the last paid order.
                    PaidOrders receiptData = await PaymentModule.GetLastPaidOrders();

                    try
                    {
                        receiptData = await PaymentModule.GetPaidOrdersByBonNumber((string)Request.Query.rnr.Value);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Line items are looked up by the chosen order's receipt number, so they match
                    // whichever order was kept above.
                    List<SoldProduct> soldProducts = await PaymentModule.GetSoldProductsByBonNumber(receiptData.ReceiptNumber);

                    Customer customer;

                    try
                    {
                        // CustomerNumber is parsed as an int; an empty or non-numeric value throws
                        // and falls back to an empty Customer, so the invoice still builds.
                        customer = await CustomersModule.GetCustomerById(int.Parse(receiptData.CustomerNumber));
                    }
                    catch (Exception)
                    {
                        customer = new Customer();
                    }

                    // Prices are treated as gross amounts that include Tax percent. The tax share
                    // of one unit is Price / (100 + Tax) * Tax: a price of 11.90 at tax 19 gives
                    // 11.90 / 119 * 19 = 1.90, so the net is 10.00. Each line is multiplied by
                    // Count, and totals are formatted with N2.
                    FormalReceiptWrappers toReturn = new FormalReceiptWrappers
                    {
                        CompanyName = SessionDispatcher.SharedSession.CurrentConfig.CompanyName,
                        CompanyAddress = SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress,
                        CompanyZipCity = SessionDispatcher.SharedSession.CurrentConfig.CompanyCity,
                        CompanyOwner = SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner,
                        CompanyComment = SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone, // Comment placeholder
                        CompanyTaxId = SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId,
                        CompanyEmail = SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail,
                        CompanyAccount = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankAccount,
                        CompanyBankName = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankName,
                        CompanyBankSwift = SessionDispatcher.SharedSession.CurrentConfig.InvoiceSwiftCode,
                        CompanyBankCountry = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCountry,
                        CompanyBankIban = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankIban,
                        CompanyBankNumber = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCode,
                        CompanyPhone = SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone,
                        FormalLogoName = string.IsNullOrEmpty(SessionDispatcher.SharedSession.CurrentConfig.FormalLogoName)
                            ? @"../Content/img/logo-150x150.png"
                            : SessionDispatcher.SharedSession.CurrentConfig.FormalLogoName,
                        HandlerName = receiptData.PersonnelName,
                        ReceiptNumber = receiptData.ReceiptNumber,
                        ReceiptDate = DateUtility.FromMillisecondEpoch(new DateTime(), receiptData.Date).ToString("dd.MM.yyyy"),
                        ReceiptItems = soldProducts.ToArray(),
                        ReceiptSum = soldProducts.Sum(x => x.Count * x.Price).ToString("N2"),
                        ReceiptNet = (soldProducts.Sum(x => x.Count * x.Price) - soldProducts.Sum(y => y.Count * (y.Price / (100 + y.Tax) * y.Tax))).ToString("N2"),
                        ReceiptTax = soldProducts.Sum(y => y.Count * (y.Price / (100 + y.Tax) * y.Tax)).ToString("N2"),
                        PaymentType = receiptData.PaymentMode
                    };

                    // Copies the customer fields; if reading them throws, every customer field is
                    // set to an empty string so the serialized invoice has no missing values.
                    try
                    {
                        toReturn.CustomerName = customer.CustomerName;
                        toReturn.CustomerCompany = customer.CustomerCompany;
                        toReturn.CustomerAddress = customer.CustomerAddress;
                        toReturn.CustomerZipCity = customer.CustomerZip + " " + customer.CustomerCity;
                        toReturn.CustomerComment = customer.CustomerComment;
                        toReturn.CustomerNumber = customer.CustomerNumber;
                    }
                    catch (Exception)
                    {
                        toReturn.CustomerName = string.Empty;
                        toReturn.CustomerCompany = string.Empty;
                        toReturn.CustomerAddress = string.Empty;
                        toReturn.CustomerZipCity = string.Empty;
                        toReturn.CustomerComment = string.Empty;
                        toReturn.CustomerNumber = string.Empty;
                    }

                    // Groups items by tax rate. Each group gives the rate formatted with N2 as the
                    // title and the summed tax share of its lines as the value; lines at 19 and 7
                    // give two entries.
                    var taxRels = soldProducts.GroupBy(item => new
                    {
                        x = item.Tax
                    }).Select(taxRel => new TaxRelationHelper
                    {
                        TaxTitle = taxRel.Key.x.ToString("N2"),
                        TaxValue = taxRel.Sum(t => t.Count * t.Price / (100 + t.Tax) * t.Tax).ToString("N2")
                    });

                    toReturn.TaxData = taxRels.ToArray();

                    // Wrapped in an array, so the client receives a list holding one invoice
                    // object.
                    return Response.AsJson((new[]
                    {
                        toReturn
                    }));
                });

                // Stores an uploaded logo and makes it the formal invoice logo. The request must
                // carry exactly one file, because Single throws on zero or several.
                this.Post<string>("/UploadInvoiceLogo", async x =>
                {
                    HttpFile file = Request.Files.Single();

                    // The name is built from a millisecond timestamp plus the text after the last
                    // dot of the uploaded name: logo.png at timestamp 1234 becomes
                    // InvoiceLogo1234.png. A name without a dot uses the whole name as the
                    // extension.
                    string fileName = "InvoiceLogo" + IxnoNo.Utility.DateUtility.ToMillisecondEpoch(DateTime.Now).ToString() + "." + file.Name.Split('.').Last();

                    // Written into FenviZaImages under the user's Personal folder, so that folder
                    // has to exist before the upload.
                    using (FileStream fileStream =
                        File.OpenWrite(Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                       + Path.DirectorySeparatorChar + "FenviZaImages" + Path.DirectorySeparatorChar +
                                       fileName))
                    {
                        file.Value.CopyTo(fileStream);
                    }

                    // The config stores the web path /user/images/ plus the name, not the disk
                    // path; that web path is what the invoice uses as its logo.
                    SessionDispatcher.SharedSession.CurrentConfig.FormalLogoName = "/user/images/" + fileName;

                    // Persisted under FORMAL_INVOICE_LOGO so the choice outlives the in-memory
                    // config.
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("FORMAL_INVOICE_LOGO",
                        SessionDispatcher.SharedSession.CurrentConfig.FormalLogoName));

                    return SessionDispatcher.SharedSession.CurrentConfig.FormalLogoName;
                });

                // Returns the value of GetPaidOrdersCount as JSON; the client derives its paging
                // from it.
                this.Get<Response>("/GetPageCount", async x =>
                {
                    int count = await PaymentModule.GetPaidOrdersCount();

                    return Response.AsJson(count);
                });

                // Looks up one paid order by the receiptNumber query value and always answers with
                // a JSON list. The list holds zero or one entries: a missing key, a failed lookup
                // or a null result gives an empty list.
                this.Get<Response>("/Receipt", async x =>
                {
                    List<PaidOrders> ordersList = new List<PaidOrders>();

                    try
                    {
                        PaidOrders toReturn = await PaymentModule.GetPaidOrdersByBonNumber(((string)Request.Query.receiptNumber.Value).Replace("\"", "").Replace("/", ""));

                        if (toReturn != null)
                        {
                            ordersList.Add(toReturn);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    return Response.AsJson(ordersList);
                });

                // Returns paid orders whose receipt number matches the search text, read from the
                // search query value.
                this.Get<Response>("/getLookupReceiptsRange", async a =>
                {
                    string searchTerm;

                    try
                    {
                        // A missing search key gives an empty term; with that term only receipt
                        // numbers that are themselves empty strings match below.
                        searchTerm = ((string)Request.Query.search.Value).Replace("\"", "").Replace("/", "");
                    }
                    catch (Exception)
                    {
                        searchTerm = string.Empty;
                    }

                    int pageNumber;

                    try
                    {
                        // Page is read with a direct cast; a missing or unconvertible value falls
                        // back to 1, and 0 is also raised to 1 below. The page value is not used
                        // afterwards.
                        pageNumber = (int)Request.Query.page.Value;
                    }
                    catch (Exception)
                    {
                        pageNumber = 1;
                    }

                    if (pageNumber == 0)
                    {
                        pageNumber = 1;
                    }

                    try
                    {
                        var orders = await PaymentModule.GetAllPaidOrders();

                        // Keeps an order when its receipt number occurs as a substring of the
                        // search term. The term 1234 matches receipt numbers 1234, 123, 23 and 4.
                        // Every paid order is loaded before filtering.
                        receipts = new List<PaidOrders>(orders.Where(x => searchTerm.Contains(x.ReceiptNumber.ToString())));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.ToString());
                    }

                    return Response.AsJson(receipts.ToArray());
                });

                // Builds the complete receipt for the most recent paid order, with its sold
                // products, through ReceiptModule and returns it as JSON.
                this.Get<Response>("/getLastReceipt", async x =>
                {
                    PaidOrders receipt = await PaymentModule.GetLastPaidOrders();

                    var soldProducts = await PaymentModule.GetSoldProductsByBonNumber(receipt.ReceiptNumber);

                    Receipt returnReceipt = await ReceiptModule.MakeNewReceipt(receipt, soldProducts);

                    return Response.AsJson(returnReceipt);
                });

                // The request body is bound to an int receipt number. The sold products of that
                // receipt are returned as a JSON array, looked up by the number's string form.
                this.Post<Response>("/receiptProducts", async x =>
                {
                    int receiptNumber = this.Bind<int>();

                    return Response.AsJson((await PaymentModule.GetSoldProductsByBonNumber(receiptNumber.ToString())).ToArray());
                });

                // Reprints a stored receipt in the default layout: rebuild it, add an optional
                // picture and the signature QR code, render it with TemplateParser, send it to the
                // print service, and log the reprint.
                this.Post<Response>("/reprintReceipt", async x =>
                {
                    int receiptNumber = this.Bind<int>();

                    PaidOrders receiptData = await PaymentModule.GetPaidOrdersByBonNumber(receiptNumber.ToString());

                    List<SoldProduct> soldProductsList = await PaymentModule.GetSoldProductsByBonNumber(receiptNumber.ToString());

                    Receipt receipt = await ReceiptModule.MakeNewReceipt(receiptData, soldProductsList);

                    // The printer is the default printer driver from the shared config, addressed
                    // by its WinHandle.
                    string printer = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle;

                    byte[] qr = null;
                    byte[] pic = null;

                    // The picture is printed only when enabled; its file name is the last segment
                    // of ReceiptPictureUrl, looked up in FenviZaImages. A missing file or a read
                    // error leaves pic null and the receipt prints without a picture.
                    if (SessionDispatcher.SharedSession.CurrentConfig.PrintReceiptPicture)
                    {
                        try
                        {
                            var picName = SessionDispatcher.SharedSession.CurrentConfig.ReceiptPictureUrl.Split('/').Last();
                            var picFullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                              + Path.DirectorySeparatorChar + "FenviZaImages" + Path.DirectorySeparatorChar
                                              + picName;

                            if (File.Exists(picFullPath))
                            {
                                try
                                {
                                    pic = PicturePrint.GetBytesFromFile(picFullPath);
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    // A QR code is made only when a signature exists and does not contain the TSE
                    // ConnectionFailed marker, so receipts whose signing failed print without a
                    // code.
                    if (!string.IsNullOrWhiteSpace(receipt.ReceiptsSignature)
                        && !receipt.ReceiptsSignature.Contains("TSE ConnectionFailed"))
                    {
                        // Encodes the signature text with error-correction level L, the lowest
                        // level, which leaves the most room for data.
                        qr = PicturePrint.GetBytesFromQrObject(
                            new QRCode(new QRCodeGenerator().CreateQrCode(receipt.ReceiptsSignature,
                                QRCodeGenerator.ECCLevel.L)));
                        
                        receipt.SecureElementAlgorithm = "AES-128-CBC";
                        receipt.SecureElementEndTime = receipt.Date;
                        receipt.SecureElementStartTime = receipt.Date - 2000;
                        receipt.SecureElementPublicKey = "67855EB697A7ECF5028811BBC66C85EC";
                    }

                    // The time window is set again outside the signature branch, so unsigned
                    // receipts carry it too. StartTime is Date minus 2000, which is two seconds
                    // earlier when Date is a millisecond epoch.
                    receipt.SecureElementEndTime = receipt.Date;
                    receipt.SecureElementStartTime = receipt.Date - 2000;

                    // The config's LocalPrint setting is the default; a local query value of true
                    // or false overrides it, and a missing or unparsable value keeps the default.
                    bool local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                    try
                    {
                        local = bool.Parse(((string)Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // The PrintTseQr setting wins over the signature check above: when it is off,
                    // no QR code is printed even for a signed receipt.
                    if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr)
                    {
                        qr = null;
                    }

                    var msg = new PrintRequest
                    {
                        PrinterName = printer,
                        Payload = await TemplateParser.SendReceipt(receipt, qr, null, pic)
                    };

                    // Printing goes to localhost or to the caller's own address. The IPv6 loopback
                    // ::1 is rewritten to localhost so it can be used as a URL host.
                    string printHost = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                    // The print service listens on port 8005 and takes POST requests at /print.
                    var request = (HttpWebRequest)WebRequest.Create("http://" + printHost + ":8005/print");

                    request.ContentType = "application/json";
                    request.Method = "POST";

                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(JsonConvert.SerializeObject(msg));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // The response body is read to finish the request. GetResponse throws when the
                    // service cannot be reached or answers with an error status, and that
                    // exception leaves this handler before the log entry is written.
                    using (StreamReader streamReader = new StreamReader(((HttpWebResponse) request.GetResponse()).GetResponseStream()))
                    {
                        streamReader.ReadToEnd();
                    }

                    // Logged as type 110 with DEFAULT as the original value and the receipt number
                    // as the changed value; the business reprint uses BUSINESS instead.
                    LogModule.SaveLog(
                        new LogEntry
                        {
                            Comment = "OFFICE_RECEIPT-LOOKUP",
                            EntryType = "110",
                            OriginalValue = "DEFAULT",
                            ChangedValue = receiptNumber.ToString()
                        });

                    return Response.AsJson(true);
                });

                // Same flow as reprintReceipt, but renders with SendAllowanceReceipt and logs
                // BUSINESS. Here the local override is read after the payload is built.
                this.Post<Response>("/reprintBusinessReceipt", async x =>
                {
                    int receiptNumber = this.Bind<int>();

                    PaidOrders receiptData = await PaymentModule.GetPaidOrdersByBonNumber(receiptNumber.ToString());

                    List<SoldProduct> soldProductsList = await PaymentModule.GetSoldProductsByBonNumber(receiptNumber.ToString());

                    Receipt receipt = await ReceiptModule.MakeNewReceipt(receiptData, soldProductsList);

                    string printer = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle;

                    byte[] qr = null;
                    byte[] pic = null;

                    // Optional picture with the same rules as the default reprint; any failure
                    // leaves pic null.
                    if (SessionDispatcher.SharedSession.CurrentConfig.PrintReceiptPicture)
                    {
                        try
                        {
                            string picName = SessionDispatcher.SharedSession.CurrentConfig.ReceiptPictureUrl.Split('/').Last();
                            
                            string picFullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                                              + Path.DirectorySeparatorChar + "FenviZaImages" + Path.DirectorySeparatorChar
                                              + picName;

                            if (File.Exists(picFullPath))
                            {
                                try
                                {
                                    pic = PicturePrint.GetBytesFromFile(picFullPath);
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    // Adds the QR code only for a receipt with a usable signature, as in
                    // reprintReceipt.
                    if (!string.IsNullOrWhiteSpace(receipt.ReceiptsSignature)
                        && !receipt.ReceiptsSignature.Contains("TSE ConnectionFailed"))
                    {
                        qr = PicturePrint.GetBytesFromQrObject(
                            new QRCode(new QRCodeGenerator().CreateQrCode(receipt.ReceiptsSignature,
                                QRCodeGenerator.ECCLevel.L)));

                        receipt.SecureElementAlgorithm = "AES-128-CBC";
                        receipt.SecureElementEndTime = receipt.Date;
                        receipt.SecureElementStartTime = receipt.Date - 2000;
                        receipt.SecureElementPublicKey = "67855EB697A7ECF5028811BBC66C85EC";
                    }

                    // Applied after the branch so that the time window exists whether or not the
                    // receipt was signed.
                    receipt.SecureElementEndTime = receipt.Date;
                    receipt.SecureElementStartTime = receipt.Date - 2000;

                    // Turning off PrintTseQr removes the code even when a signature exists.
                    if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr)
                    {
                        qr = null;
                    }

                    var msg = new PrintRequest
                    {
                        PrinterName = printer,
                        Payload = await TemplateParser.SendAllowanceReceipt(receipt, qr, null, pic)
                    };

                    var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                    try
                    {
                        local = bool.Parse(((string)Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Same target rule as the default reprint: localhost when local is set,
                    // otherwise the caller's address with ::1 mapped to localhost.
                    string printHost = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                    var request = (HttpWebRequest)WebRequest.Create("http://" + printHost + ":8005/print");

                    request.Method = "POST";

                    using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                    {
                        streamWriter.Write(JsonConvert.SerializeObject(msg));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // Reads the reply to finish the request; a failing print service throws here,
                    // before the log entry is written.
                    using (StreamReader streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                    {
                        streamReader.ReadToEnd();
                    }

                    LogModule.SaveLog(
                        new LogEntry
                        {
                            Comment = "OFFICE_RECEIPT-LOOKUP",
                            EntryType = "110",
                            OriginalValue = "BUSINESS",
                            ChangedValue = receiptNumber.ToString()
                        });

                    return Response.AsJson(true);
                });

                // Returns a single sold item. The caller needs a session with the CancelOrders
                // right and training mode must be off. A one-item receipt is built, a reversal of
                // it is signed, the item is flagged as reversed, and the reversal is stored,
                // printed and logged.
                this.Post<Response>("/acceptProductReturn", async _ =>
                {
                    // The body is bound to the id of a sold product row, not to a receipt number.
                    int receiptProductItemId = this.Bind<int>();

                    string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                    CompositeSession session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;

                    if (session == null || !session.SessionUser.Settings[(int)UserSetting.CancelOrders])
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    // In RKSV training mode nothing is booked and the client gets false.
                    if (SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
                    {
                        return Response.AsJson(false);
                    }

                    SoldProduct toCancel = await PaymentModule.GetSoldProductById(receiptProductItemId);

                    // StaticTax is set on the item before it goes into the one-item receipt built
                    // next.
                    toCancel.StaticTax = true;

                    // The one-item receipt is stamped with the current time and the active user,
                    // keeps the original receipt and payment order numbers, and uses the item's
                    // price as its sum.
                    Receipt receipt = await ReceiptModule.MakeNewReceipt(new PaidOrders
                    {
                        Date = DateTime.Now.ToMillisecondEpoch(),
                        Paid = true,
                        PersonnelName = session.ActiveUser.Name,
                        ReceiptNumber = toCancel.ReceiptNumber,
                        ProductCount = toCancel.Count,
                        PersonnelId = session.ActiveUser.Id,
                        PaymentOrdersNumber = toCancel.PaymentOrderNumber,
                        Summ = toCancel.Price
                    }, new List<SoldProduct>(new[] { toCancel }));

                    // An item already flagged as reversed is refused here, before any fiscal
                    // transaction or stored change.
                    if (toCancel.Reversal)
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    Receipt reversalReceipt = await ReceiptModule.MakeReversalReceipt(receipt);

                    byte[] fiscalQr = null;

                    // Signing takes one of two paths: the RKSV module when UseRksvModule is set,
                    // otherwise the TSE connector.
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                    {
                        // When a collection receipt is pending, it has to be created before the
                        // reversal can be signed; without an RKSV device the request is refused.
                        if (SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
                        {
                            if (Rksv.RksvPresent())
                            {
                                await Rksv.CreateRksvCollectionReceiptAsync(session, Request.UserHostAddress);
                            }
                            else
                            {
                                return new Response { StatusCode = HttpStatusCode.BadRequest };
                            }
                        }

                        var result = await Rksv.RksvTransactionAsync(reversalReceipt.ReceiptItems, 4);

                        // The RKSV result holds a list whose element at index 3 is stored as the
                        // signature, and its Value holds the QR image bytes.
                        reversalReceipt.ReceiptsSignature = result.Key[3];

                        fiscalQr = result.Value;
                    }
                    else
                    {
                        try
                        {
                            string transactionData = TseHelpers.GenerateTransactionData(reversalReceipt.ReceiptItems, reversalReceipt.PaymentMode);

                            // The TSE address configured in TseIpAddress is used; when none is
                            // set, the caller's address is used.
                            TransactionResult result = TseConnector.TseTransaction(transactionData, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig
                                                                   .TseIpAddress)
                                ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                : Request.UserHostAddress);

                            // Any non-zero result code is turned into an exception so the catch
                            // below skips copying the signature fields.
                            if (result.Result != 0)
                            {
                                throw new Exception();
                            }

                            reversalReceipt.SecureElementSequence = result.TransactionId;
                            reversalReceipt.SecureElementClient = SessionDispatcher.SharedSession.CurrentConfig.TseClientId;
                            reversalReceipt.SecureElementCounter = result.SignatureCounter;
                            reversalReceipt.SecureElementLogTime = result.LogTime;
                            reversalReceipt.SecureElementSerial = result.SerialNumber;
                            reversalReceipt.TransactionData = transactionData;
                            reversalReceipt.ReceiptsSignature = result.SignatureValue;

                            // The QR bytes are built from the reversal after its signature fields
                            // have been filled in, so the code contains them.
                            fiscalQr = result.GetQrBytes(reversalReceipt).ToArray();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    // The window is taken from the one-item receipt's Date, which was set to the
                    // current time above.
                    reversalReceipt.SecureElementEndTime = receipt.Date;
                    reversalReceipt.SecureElementStartTime = receipt.Date - 2000;

                    // The item is loaded again and only its Reversal flag is changed before it is
                    // saved, which makes a later request for the same item fail the Reversal
                    // check.
                    SoldProduct soldProductToCancel = await PaymentModule.GetSoldProductById(receiptProductItemId);

                    soldProductToCancel.Reversal = true;

                    await PaymentModule.UpdateSoldProductItem(soldProductToCancel);

                    // The reversal is stored before printing, so a print failure cannot undo the
                    // return.
                    await ReceiptModule.InsertReceipt(reversalReceipt);

                    try
                    {
                        // Rendered as a reversal (true) with the active level name, the user name
                        // and the fiscal QR code; any error while rendering or printing is
                        // ignored.
                        byte[] returnByte = await TemplateParser.SendReceipt(reversalReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, true, fiscalQr);

                        PrintRequest msg = new PrintRequest
                        {
                            Payload = returnByte,
                            PrinterName = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle,
                        };

                        HttpPrint.PrintToHttp(msg, Request.UserHostAddress);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    LogModule.SaveLog(
                        new LogEntry
                        {
                            Comment = "OFFICE_RECEIPT-LOOKUP",
                            EntryType = "110",
                            OriginalValue = "RETURN",
                            ChangedValue = receiptProductItemId.ToString()
                        });

                    // Return.

                    List<PaidOrders> firstPage = PaymentModule.Take(0, 50).Result.OrderByDescending(x => x.Id).ToList();

                    // After the return the shared list is replaced with the first page of 50
                    // orders, newest Id first, and that page is the response.
                    receipts = new List<PaidOrders>(firstPage);

                    return Response.AsJson(receipts.ToArray());
                });

                // Returns a whole receipt. The caller needs the CancelOrders right, training mode
                // must be off, and the payment order must be eligible for return. A reversal of
                // the full receipt is then signed, stored, printed and logged.
                this.Post<Response>("/acceptReturn", async _ =>
                {
                    int receiptNumber = this.Bind<int>();

                    string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                    CompositeSession session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;

                    if (session == null || !session.SessionUser.Settings[(int)UserSetting.CancelOrders])
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    // The local print target is decided early, from LocalPrint and an optional
                    // local query value, and used when printing below.
                    bool local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                    try
                    {
                        local = bool.Parse(((string)Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    if (SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
                    {
                        return Response.AsJson(false);
                    }

                    PaidOrders paidOrders = await PaymentModule.GetPaidOrdersByBonNumber(receiptNumber.ToString());

                    List<SoldProduct> soldProducts = await PaymentModule.GetSoldProductsByBonNumber(receiptNumber.ToString());

                    Receipt receipt = await ReceiptModule.MakeNewReceipt(paidOrders, soldProducts);

                    // The eligibility check uses the payment order number of the rebuilt receipt;
                    // an ineligible order is refused before any reversal exists.
                    if (!await PaymentModule.IsReturnEligiblePaidOrdersByPayOrderNumber(receipt.PaymentOrdersNumber))
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    // Create Reversal.

                    Receipt reversalReceipt = await ReceiptModule.MakeReversalReceipt(receipt);

                    byte[] fiscalQr = null;

                    // RKSV or TSE signing, as in acceptProductReturn; the RKSV path keeps its QR
                    // code whatever PrintTseQr says.
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                    {
                        if (SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
                        {
                            if (Rksv.RksvPresent())
                            {
                                await Rksv.CreateRksvCollectionReceiptAsync(session, Request.UserHostAddress);
                            }
                            else
                            {
                                return new Response { StatusCode = HttpStatusCode.BadRequest };
                            }
                        }

                        var result = await Rksv.RksvTransactionAsync(reversalReceipt.ReceiptItems, 4);

                        // Element 3 of the RKSV result is the signature and the Value holds the QR
                        // bytes, as in the single-item return.
                        reversalReceipt.ReceiptsSignature = result.Key[3];

                        fiscalQr = result.Value;
                    }
                    else
                    {
                        try
                        {
                            string transactionData = TseHelpers.GenerateTransactionData(reversalReceipt.ReceiptItems, reversalReceipt.PaymentMode);

                            TransactionResult result = TseConnector.TseTransaction(transactionData, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig
                                                                   .TseIpAddress)
                                ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                : Request.UserHostAddress);

                            if (result.Result != 0)
                            {
                                throw new Exception();
                            }

                            reversalReceipt.SecureElementSequence = result.TransactionId;
                            reversalReceipt.SecureElementClient = SessionDispatcher.SharedSession.CurrentConfig.TseClientId;
                            reversalReceipt.SecureElementCounter = result.SignatureCounter;

                            // A LogTime of 0 is replaced by the current time as a millisecond
                            // epoch.
                            if (result.LogTime == 0)
                            {
                                reversalReceipt.SecureElementLogTime = DateTime.Now.ToMillisecondEpoch();
                            }
                            else
                            {
                                // A LogTime with fewer than 13 digits is taken as seconds and
                                // turned into milliseconds by appending three zeros: 1234567890
                                // becomes 1234567890000.
                                if (result.LogTime.ToString().Length < 13)
                                {
                                    result.LogTime = long.Parse(result.LogTime + "000");
                                }

                                reversalReceipt.SecureElementLogTime = result.LogTime;
                            }

                            // A provisional window based on the reversal's own Date. It is
                            // overwritten after the try block by the original receipt's Date.
                            reversalReceipt.SecureElementEndTime = reversalReceipt.Date;
                            reversalReceipt.SecureElementStartTime = reversalReceipt.Date - 2000;
                            reversalReceipt.SecureElementSerial = result.SerialNumber;
                            reversalReceipt.TransactionData = transactionData;
                            reversalReceipt.ReceiptsSignature = result.SignatureValue;

                            fiscalQr = result.GetQrBytes(reversalReceipt).ToArray();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        // This runs whether signing succeeded or not, so the stored window always
                        // follows the original receipt's Date.
                        reversalReceipt.SecureElementEndTime = receipt.Date;
                        reversalReceipt.SecureElementStartTime = receipt.Date - 2000;

                        // On the TSE path, turning off PrintTseQr removes the QR code from the
                        // printout.
                        if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr)
                        {
                            fiscalQr = null;
                        }
                    }

                    // Stored before printing, so printing problems cannot undo the booked return.
                    await ReceiptModule.InsertReceipt(reversalReceipt);

                    // localhost when local is set, otherwise the caller's address with ::1 mapped
                    // to localhost; HttpPrint receives this address.
                    string requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                    try
                    {
                        byte[] returnByte = await TemplateParser.SendReceipt(reversalReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, true, fiscalQr);

                        PrintRequest msg = new PrintRequest
                        {
                            Payload = returnByte,
                            PrinterName = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle,
                        };

                        HttpPrint.PrintToHttp(msg, requestAddress);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    LogModule.SaveLog(
                        new LogEntry
                        {
                            Comment = "OFFICE_RECEIPT-LOOKUP",
                            EntryType = "110",
                            OriginalValue = "RETURN",
                            ChangedValue = receiptNumber.ToString()
                        });

                    // Return.

                    List<PaidOrders> firstPage = PaymentModule.Take(0, 50).Result.OrderByDescending(x => x.Id).ToList();

                    // The response is the refreshed first page of 50 orders, newest first, which
                    // also replaces the shared list.
                    receipts = new List<PaidOrders>(firstPage);

                    return Response.AsJson(receipts.ToArray());
                });

                // Reverses a whole receipt exactly like acceptReturn, then selects each reversed
                // item into the session again so it can be sold anew. This handler asks only for a
                // known session, not for the CancelOrders right.
                this.Post<Response>("/reactivateReceipt", async _ =>
                {
                    int receiptNumber = this.Bind<int>();

                    string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                    CompositeSession session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;

                    if (session == null)
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    bool local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                    try
                    {
                        local = bool.Parse(((string)Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // Training mode refuses the action with false before anything is loaded or
                    // booked.
                    if (SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
                    {
                        return Response.AsJson(false);
                    }

                    PaidOrders paidOrders = await PaymentModule.GetPaidOrdersByBonNumber(receiptNumber.ToString());

                    List<SoldProduct> soldProducts = await PaymentModule.GetSoldProductsByBonNumber(receiptNumber.ToString());

                    Receipt receipt = await ReceiptModule.MakeNewReceipt(paidOrders, soldProducts);

                    // The same eligibility check as acceptReturn, made before the reversal is
                    // created.
                    if (!await PaymentModule.IsReturnEligiblePaidOrdersByPayOrderNumber(receipt.PaymentOrdersNumber))
                    {
                        return new Response { StatusCode = HttpStatusCode.BadRequest };
                    }

                    // Create Reversal.

                    Receipt reversalReceipt = await ReceiptModule.MakeReversalReceipt(receipt);

                    byte[] fiscalQr = null;

                    // RKSV or TSE signing, with the same result handling as acceptReturn.
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                    {
                        if (SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
                        {
                            if (Rksv.RksvPresent())
                            {
                                await Rksv.CreateRksvCollectionReceiptAsync(session, Request.UserHostAddress);
                            }
                            else
                            {
                                return new Response { StatusCode = HttpStatusCode.BadRequest };
                            }
                        }

                        var result = await Rksv.RksvTransactionAsync(reversalReceipt.ReceiptItems, 4);

                        reversalReceipt.ReceiptsSignature = result.Key[3];

                        fiscalQr = result.Value;
                    }
                    else
                    {
                        try
                        {
                            string transactionData = TseHelpers.GenerateTransactionData(reversalReceipt.ReceiptItems, reversalReceipt.PaymentMode);

                            TransactionResult result = TseConnector.TseTransaction(transactionData, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig
                                                                   .TseIpAddress)
                                ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                : Request.UserHostAddress);

                            if (result.Result != 0)
                            {
                                throw new Exception();
                            }

                            reversalReceipt.SecureElementSequence = result.TransactionId;
                            reversalReceipt.SecureElementClient = SessionDispatcher.SharedSession.CurrentConfig.TseClientId;
                            reversalReceipt.SecureElementCounter = result.SignatureCounter;

                            // Same LogTime handling as acceptReturn: 0 becomes the current time,
                            // and values under 13 digits are treated as seconds and multiplied by
                            // 1000 by appending 000.
                            if (result.LogTime == 0)
                            {
                                reversalReceipt.SecureElementLogTime = DateTime.Now.ToMillisecondEpoch();
                            }
                            else
                            {
                                if (result.LogTime.ToString().Length < 13)
                                {
                                    result.LogTime = long.Parse(result.LogTime + "000");
                                }

                                reversalReceipt.SecureElementLogTime = result.LogTime;
                            }

                            reversalReceipt.SecureElementEndTime = reversalReceipt.Date;
                            reversalReceipt.SecureElementStartTime = reversalReceipt.Date - 2000;
                            reversalReceipt.SecureElementSerial = result.SerialNumber;
                            reversalReceipt.TransactionData = transactionData;
                            reversalReceipt.ReceiptsSignature = result.SignatureValue;

                            fiscalQr = result.GetQrBytes(reversalReceipt).ToArray();
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        // The window is reset to the original receipt's Date whatever the signing
                        // outcome.
                        reversalReceipt.SecureElementEndTime = receipt.Date;
                        reversalReceipt.SecureElementStartTime = receipt.Date - 2000;

                        if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr)
                        {
                            fiscalQr = null;
                        }
                    }

                    // Stored before printing and before the items are selected again, so the
                    // reversal exists even if those later steps fail.
                    await ReceiptModule.InsertReceipt(reversalReceipt);

                    string requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                    try
                    {
                        byte[] returnByte = await TemplateParser.SendReceipt(reversalReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, true, fiscalQr);

                        PrintRequest msg = new PrintRequest
                        {
                            Payload = returnByte,
                            PrinterName = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle,
                        };

                        HttpPrint.PrintToHttp(msg, requestAddress);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    LogModule.SaveLog(
                        new LogEntry
                        {
                            Comment = "OFFICE_RECEIPT-LOOKUP",
                            EntryType = "110",
                            OriginalValue = "RETURN",
                            ChangedValue = receiptNumber.ToString()
                        });

                    // Each reversed item is loaded as its Product and passed to
                    // SalesModule.SelectProductAsync with its supplement name and count, which
                    // adds it to the given session.
                    List<CompositeOrderItem> reOrders = new List<CompositeOrderItem>();

                    foreach (SoldProduct soldProduct in reversalReceipt.ReceiptItems)
                    {
                        Product product = await ProductsModule.GetProductById(soldProduct.ProductId);

                        reOrders.Add(await
                            SalesModule.SelectProductAsync(new ProductOrderWrapper
                            {
                                Payload = product,
                                Supplement = soldProduct.SupplementName,
                                Count = soldProduct.Count
                            }, session));
                    }

                    // Return.

                    List<PaidOrders> firstPage = PaymentModule.Take(0, 50).Result.OrderByDescending(x => x.Id).ToList();

                    // Like the other return routes, the answer is the first page of 50 orders,
                    // newest Id first.
                    receipts = new List<PaidOrders>(firstPage);

                    return Response.AsJson(receipts.ToArray());
                });
            }
        }
    }
}
