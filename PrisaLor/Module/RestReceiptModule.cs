/*
 * Registers a Nancy module whose routes print reports and receipts, record cash deposits and
 * withdrawals, and create, fiscally sign, store and print sales receipts. Most handlers find the
 * caller's session from the 'me' query value in SessionDispatcher.Sessions and read settings from
 * SessionDispatcher.SharedSession.CurrentConfig. They build a payload through TemplateParser or
 * XPartModule and send a PrintRequest to a print endpoint on localhost or on the calling host. The
 * two receipt-execution routes run in a fixed order: number the receipt, build it, sign it through
 * the Rksv path or the TSE path, insert it, lower stock, print, remove the source order items,
 * start display and export work in the background, then log. Every printing route lets a 'local'
 * query value override the LocalPrint setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using PrisaLor.ApplicationModule.Fiscalisation;
using PrisaLor.ApplicationModule.Fiscalisation.Tse;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;
using PrisaLor.Utility.Tse;
using LorsaLio;
using LorsaLio.Export.Datev;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using IxnoNo.Wrappers;
using MoreLinq;
using Nancy;
using HttpStatusCode = Nancy.HttpStatusCode;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using QRCoder;

namespace PrisaLor.Module
{
    /// <inheritdoc />
    public sealed class RestReceiptModule : NancyModule
    {
        /// <inheritdoc />
        public RestReceiptModule()
        {
            // Prints the X report for a session's user. A missing session answers BadRequest.
            // Printing goes straight through HttpWebRequest rather than through PrintToHttp, so a
            // transport error or an HTTP error status from GetResponse is thrown out of the
            // handler, and the log entry is not written.
            Get("/PrintUserReport", async _ =>
            {
                // Quotes and slashes are stripped, so a value such as "abc/" becomes abc before it
                // is compared with SessionId. A missing 'me' parameter casts to null and makes
                // Replace throw, and that is not caught here.
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // Starts from the configured LocalPrint flag; the query may override it just
                // below.
                var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                // A 'local' query value of true or false overrides the default. A missing value,
                // or any other text, throws and is swallowed, which leaves the configured flag in
                // place.
                try
                {
                    local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    // ignored
                }

                // The Any check only avoids searching an empty list. FirstOrDefault yields null
                // either way when no SessionId matches exactly.
                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (session is null) return new Response {StatusCode = HttpStatusCode.BadRequest};

                // The driver comes from the shared configuration's DefaultPrinterId. Its WinHandle
                // names the target printer unless the drawer-pull override below applies.
                var driver =
                    await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                        .DefaultPrinterId);

                // The report payload is built from session.SessionUser.
                var report = await XPartModule.PrintXPullReceipt(session.SessionUser);

                var request = new PrintRequest {PrinterName = driver.WinHandle, Payload = report};

                // With UseDrawerPullPrinter set, the configured DrawerPullPrinter name replaces
                // the driver's WinHandle, while the payload stays the same.
                if (SessionDispatcher.SharedSession.CurrentConfig.UseDrawerPullPrinter)
                    request.PrinterName = SessionDispatcher.SharedSession.CurrentConfig.DrawerPullPrinter;

                // The target is either localhost or the caller's address. The IPv6 loopback "::1"
                // is rewritten, so a local caller also ends up at localhost.
                var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                // The print service is reached on port 8005 at path /print, with a JSON POST of
                // the serialised PrintRequest.
                var httpWebRequest = (HttpWebRequest) WebRequest.Create($"http://{requestAddress}:8005/print");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                // The request body has to be written and closed before GetResponse is called,
                // because the response can only be requested once the body is complete.
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(request));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // GetResponse blocks this handler and throws WebException for error status codes.
                // The response body is read to its end and discarded; only the absence of an
                // exception matters.
                var httpResponse = (HttpWebResponse) httpWebRequest.GetResponse();
                using (var streamReader =
                    new StreamReader(httpResponse.GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }

                // Written only after the print call returned without throwing. OriginalValue holds
                // the user's Id.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "RECEIPT_USER-REPORT",
                    EntryType = "110",
                    OriginalValue = session.SessionUser.Id.ToString(),
                    ChangedValue = "PRINT"
                });

                // Answers with the JSON string "Printed".
                return Response.AsJson("Printed");
            });

            // The three Rksv routes share one shape: resolve the session from 'me', answer false
            // when it is missing, and otherwise return whatever the matching Rksv method yields
            // for that session and the caller's address.
            Post("PrintRksvCollectionReceipt", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // No BadRequest here; a missing session is reported as the JSON value false.
                if (session is null) return Response.AsJson(false);

                // The caller's address is passed along with the session, and the awaited result is
                // serialised unchanged.
                return Response.AsJson(await Rksv.CreateRksvCollectionReceiptAsync(session, Request.UserHostAddress));
            });

            // Same flow as the collection route, for the monthly receipt.
            Post("PrintRksvMonthlyReceipt", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (session is null) return Response.AsJson(false);

                return Response.AsJson(await Rksv.CreateRksvMonthlyReceiptAsync(session, Request.UserHostAddress));
            });

            // Same flow again, for the annual receipt.
            Post("PrintRksvAnnualReceipt", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (session is null) return Response.AsJson(false);

                return Response.AsJson(await Rksv.CreateRksvAnnualReceiptAsync(session, Request.UserHostAddress));
            });

            // Records a cash deposit or withdrawal. Unlike most routes, the session id comes from
            // the bound body, so no 'me' query value is needed.
            Post("/InputOutputReceipt", async _ =>
            {
                // Nancy model binding fills the wrapper's properties from the request by name.
                var receiptBody = this.Bind<InputOutputReceiptWrapper>();

                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(receiptBody.SessionId))
                    : null;

                // An unknown SessionId in the body answers BadRequest before anything is inserted
                // or logged.
                if (session is null) return new Response {StatusCode = HttpStatusCode.BadRequest};

                // A blank comment gets a default chosen by Input alone: true yields "Einlage" and
                // false yields "Entnahme", even when Output is set.
                if (string.IsNullOrWhiteSpace(receiptBody.Comment))
                    receiptBody.Comment = receiptBody.Input ? "Einlage" : "Entnahme";

                // Sum, comment, the session's user and both direction flags go to
                // InsertInputOutputReceiptAsync, and its bool becomes the response.
                bool result = await ReceiptModule.InsertInputOutputReceiptAsync(receiptBody.Sum, receiptBody.Comment, session.SessionUser, receiptBody.Input, receiptBody.Output);

                // The entry is written whether the insert succeeded or not. Sum is formatted with
                // the invariant culture, so 12.5 is stored as "12.5" whatever the server's
                // culture.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "RECEIPT_IO",
                    EntryType = "110",
                    OriginalValue = "REGULAR",
                    ChangedValue = receiptBody.Sum.ToString(CultureInfo.InvariantCulture)
                });

                return Response.AsJson(result);
            });

            // Reprints the receipt of the most recently paid order on the default printer. No
            // session is looked up. The print is posted by hand as in the user report, so an HTTP
            // failure propagates and skips the log.
            Get("/ReprintLastReceipt", async _ =>
            {
                var driver =
                    await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                        .DefaultPrinterId);

                // GetLastPaidOrders feeds GetReceiptFromPaidOrders. The result is printed as
                // stored, with no new number or signature.
                var lastReceipt = await ReceiptModule.GetReceiptFromPaidOrders(await PaymentModule.GetLastPaidOrders());

                byte[] qrRaw = null;

                // A QR image is generated only when a signature is stored. The signature text is
                // encoded with error correction level M, and PicturePrint converts the QR object
                // to printable bytes.
                if (!string.IsNullOrWhiteSpace(lastReceipt.ReceiptsSignature))
                {
                    var qrGenerator = new QRCodeGenerator();
                    var qrCodeData = qrGenerator.CreateQrCode(lastReceipt.ReceiptsSignature, QRCodeGenerator.ECCLevel.M);
                    var qrCode = new QRCode(qrCodeData);

                    qrRaw = PicturePrint.GetBytesFromQrObject(qrCode);
                }

                // With PrintTseQr off, the QR is discarded after it was generated, so the template
                // gets null.
                if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr) qrRaw = null;

                // This overload takes only the receipt and the QR bytes, without the level, user,
                // customer or picture arguments used when a sale is first printed.
                var printData = await TemplateParser.SendReceipt(lastReceipt, qrRaw);

                // No drawer-pull printer override is applied here, unlike in the user report.
                PrintRequest request = new PrintRequest {PrinterName = driver.WinHandle, Payload = printData};

                // Same LocalPrint default and 'local' override as in the user report.
                var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                try
                {
                    local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    // ignored
                }

                var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                // Posted to port 8005 exactly as in the user report; errors here are not caught.
                var httpWebRequest = (HttpWebRequest) WebRequest.Create($"http://{requestAddress}:8005/print");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(request));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse) httpWebRequest.GetResponse();
                using (var streamReader =
                    new StreamReader(httpResponse.GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }

                // OriginalValue DEFAULT marks the plain reprint; the business variant below logs
                // BUSINESS instead.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_RECEIPT-LOOKUP",
                    EntryType = "110",
                    OriginalValue = "DEFAULT",
                    ChangedValue = "LAST"
                });


                // Answers true whenever printing did not throw.
                return Response.AsJson(true);
            });

            // Same as the plain reprint, except that the payload comes from SendAllowanceReceipt
            // and the log marks BUSINESS.
            Get("/ReprintLastReceiptWithBusinessReceipt", async _ =>
            {
                var driver =
                    await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                        .DefaultPrinterId);
                // Looks up the same last paid order as the plain reprint.
                var lastReceipt = await ReceiptModule.GetReceiptFromPaidOrders(await PaymentModule.GetLastPaidOrders());

                byte[] qrRaw = null;

                // The QR is built the same way and only for a non-blank stored signature.
                if (!string.IsNullOrWhiteSpace(lastReceipt.ReceiptsSignature))
                {
                    var qrGenerator = new QRCodeGenerator();
                    var qrCodeData = qrGenerator.CreateQrCode(lastReceipt.ReceiptsSignature, QRCodeGenerator.ECCLevel.M);
                    var qrCode = new QRCode(qrCodeData);

                    qrRaw = PicturePrint.GetBytesFromQrObject(qrCode);
                }

                if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr) qrRaw = null;

                // The allowance template receives the stored receipt and the QR bytes, or null
                // when PrintTseQr is off.
                var printData = await TemplateParser.SendAllowanceReceipt(lastReceipt, qrRaw);

                PrintRequest request = new PrintRequest {PrinterName = driver.WinHandle, Payload = printData};


                var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                try
                {
                    local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    // ignored
                }

                var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                var httpWebRequest = (HttpWebRequest) WebRequest.Create($"http://{requestAddress}:8005/print");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(request));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                var httpResponse = (HttpWebResponse) httpWebRequest.GetResponse();
                using (var streamReader =
                    new StreamReader(httpResponse.GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }

                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_RECEIPT-LOOKUP",
                    EntryType = "110",
                    OriginalValue = "BUSINESS",
                    ChangedValue = "LAST"
                });


                return Response.AsJson(true);
            });

            // Completes a sale from the point of sale and needs a session from 'me'. It answers
            // with the stored receipt, or an empty Receipt when there are no products. When
            // signing fails on an initialised TSE it answers a Receipt that carries only the
            // failure marker. It answers BadRequest without a session, and Conflict when the
            // insert fails.
            Post("/ExecuteReceipt", async _ =>
            {
                // The raw body is read as text and deserialised with Newtonsoft.Json into a
                // ReceiptWrapper, instead of using Nancy binding.
                var requestBody =
                    new StreamReader(Request.Body).ReadToEnd();

                var obj = JsonConvert.DeserializeObject<ReceiptWrapper>(requestBody);

                Customer activeCustomer;

                // A customer is looked up only when the client sent none and the order's
                // CustomerNumber is not 0. CustomerNumber must parse as an int, because this parse
                // sits outside the try.
                if (obj.ActiveCustomer is null && int.Parse(obj.Order.CustomerNumber) != 0)
                {
                    // The fresh Customer is only assigned to the local variable. If the lookup
                    // throws, obj.ActiveCustomer stays null and printing proceeds without a
                    // customer.
                    activeCustomer = new Customer();

                    try
                    {
                        activeCustomer = await CustomersModule.GetCustomerById(int.Parse(obj.Order.CustomerNumber));
                        obj.ActiveCustomer = activeCustomer;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // Normalised to an empty string, so the shipment templates later receive a
                // non-null address.
                if (obj.ShipmentAddress is null)
                    obj.ShipmentAddress = string.Empty;

                // The session is resolved only after the customer lookup, so a request without a
                // valid session still performs that lookup before BadRequest is returned.
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (session is null) return new Response {StatusCode = HttpStatusCode.BadRequest};

                // order and obj.Order are the same object, so the receipt number written through
                // order is the one MakeNewReceipt sees.
                var order = obj.Order;
                // The next receipt number is requested before the product-count check below.
                var receiptNumber = await ReceiptModule.GetNextReceiptNumber();
                order.ReceiptNumber = receiptNumber;
                // Date is set to local time in epoch milliseconds. It is set again just before
                // MakeNewReceipt, and that second value is the one the receipt and the
                // secure-element times use.
                obj.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
                var orderProducts = obj.OrderProducts;

                // With no products an empty Receipt is returned; nothing is signed, inserted,
                // printed or logged.
                if (orderProducts.Count == 0) return Response.AsJson(new Receipt());

                // Every sold line is stamped with the new receipt number, so the lines and the
                // receipt share it.
                foreach (var soldProduct in orderProducts)
                {
                    soldProduct.ReceiptNumber = obj.Order.ReceiptNumber;
                }

                // Holds the QR bytes from whichever fiscal path runs. It stays null when TSE
                // signing fails.
                byte[] fiscalQr = null;

                obj.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);

                // MakeNewReceipt turns the order and its lines into the receipt object that the
                // fiscal step fills and that InsertReceipt stores.
                var newBon = await ReceiptModule.MakeNewReceipt(obj.Order, orderProducts);

                // UseRksvModule chooses between the Rksv path and the TSE path, and exactly one of
                // them runs.
                if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                {
                    Console.WriteLine("RKSV");
                    // When RksvPresent is true and AwaitingCollectionReceipt is set, a collection
                    // receipt is created first with this session, before the sale's own Rksv
                    // transaction.
                    if (Rksv.RksvPresent())
                    {
                        if (SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
                            await Rksv.CreateRksvCollectionReceiptAsync(session, Request.UserHostAddress);
                    }

                    // Failures on the Rksv path are not caught here, so they end the request
                    // before anything is inserted.
                    var rksvResult = await Rksv.RksvTransactionAsync(orderProducts);

                    // The result's Key is indexed 0 to 3. Item 0 becomes the signature, and items
                    // 1 to 3 are joined with underscores into Comment, so parts "a", "b" and "c"
                    // give "a_b_c". Value carries the QR bytes.
                    newBon.Comment = $"{rksvResult.Key[1]}_{rksvResult.Key[2]}_{rksvResult.Key[3]}";

                    newBon.ReceiptsSignature = $"{rksvResult.Key[0]}";

                    fiscalQr = rksvResult.Value;
                }
                else
                {
                    // Any exception on the TSE path, including the one forced for a non-zero
                    // Result, lands in the catch below.
                    try
                    {
                        //Swissbit 
                        if (SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse)
                        {
                            // With the SwissbitTse flag the status comes from InitSwissStatus, and
                            // only the public key is copied; no signature algorithm is set on this
                            // branch. The TSE address is TseIpAddress when that is not blank,
                            // otherwise the caller's address.
                            var status =
                                TseModule.InitSwissStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession
                                    .CurrentConfig.TseIpAddress)
                                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                    : Request.UserHostAddress);
                            newBon.SecureElementPublicKey = status.PublicKey;

                            // The end time is the order date and the start time is 2000 ms
                            // earlier, so a date of 1000000 gives a start of 998000.
                            newBon.SecureElementEndTime = obj.Order.Date;
                            newBon.SecureElementStartTime = obj.Order.Date - 2000;
                        }
                        else
                        {
                            // The other branch reads both the public key and the signature
                            // algorithm through InitTseStatus, addressed the same way.
                            var status =
                                TseModule.InitTseStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession
                                    .CurrentConfig.TseIpAddress)
                                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                    : Request.UserHostAddress);
                            newBon.SecureElementPublicKey = status.PublicKey;
                            newBon.SecureElementAlgorithm = status.SignatureAlgorithm;

                            // Same fixed 2000 ms window as on the first branch.
                            newBon.SecureElementEndTime = obj.Order.Date;
                            newBon.SecureElementStartTime = obj.Order.Date - 2000;
                        }

                        // The transaction data is generated from the sold lines and the payment
                        // mode. It is then sent to the TSE and later stored on the receipt as
                        // TransactionData.
                        var tseData = TseHelpers.GenerateTransactionData(orderProducts, obj.Order.PaymentMode);

                        var transactionResult = TseConnector.TseTransaction(tseData,
                            !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                                ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                : Request.UserHostAddress);

                        // A non-zero Result is turned into an exception, so it takes the same
                        // failure path as a connection error.
                        if (transactionResult.Result != 0)
                            throw new Exception();

                        // This first signature value is replaced below by GetSignatureString once
                        // the other fields are filled.
                        newBon.ReceiptsSignature = transactionResult.SignatureValue;

                        newBon.SecureElementSequence = transactionResult.TransactionId;
                        // The client id comes from configuration, not from the TSE response.
                        newBon.SecureElementClient = SessionDispatcher.SharedSession.CurrentConfig.TseClientId;

                        // A LogTime of 0 is replaced by the current local time in epoch
                        // milliseconds.
                        if (transactionResult.LogTime == 0)
                            newBon.SecureElementLogTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
                        else
                        {
                            // Values of at most 12 digits get three zeros appended, which
                            // multiplies them by 1000, so 123456 becomes 123456000. Values of 13
                            // digits or more are kept as they are.
                            if (transactionResult.LogTime.ToString().Length < 12 + 1)
                                transactionResult.LogTime = long.Parse(transactionResult.LogTime + "000");

                            newBon.SecureElementLogTime = transactionResult.LogTime;
                        }

                        newBon.SecureElementCounter = transactionResult.SignatureCounter;
                        newBon.SecureElementSerial = transactionResult.SerialNumber;
                        newBon.TransactionData = tseData;
                        // GetSignatureString and GetQrBytes take the whole receipt, so they run
                        // last, after every secure-element field above is set.
                        newBon.ReceiptsSignature = transactionResult.GetSignatureString(newBon);

                        fiscalQr = transactionResult.GetQrBytes(newBon).ToArray();
                    }
                    catch (Exception)
                    {
                        // On failure the signature becomes a marker text. With TseInitialized the
                        // sale is refused with a Receipt holding only that marker, and nothing is
                        // inserted. Otherwise the sale continues with the marker as its signature.
                        newBon.ReceiptsSignature = "TSE ConnectionFailed";

                        if (SessionDispatcher.SharedSession.CurrentConfig.TseInitialized)
                        {
                            return Response.AsJson(new Receipt
                            {
                                ReceiptsSignature = "TSE ConnectionFailed"
                            });
                        }
                    }
                }

                // The receipt picture is loaded only when PrintReceiptPicture is set; the if
                // governs the whole try block below it.
                byte[] pictureBytes = null;
                if (SessionDispatcher.SharedSession.CurrentConfig.PrintReceiptPicture)
                try
                    {
                        // Only the file name after the last '/' of ReceiptPictureUrl is used, so
                        // "img/logo.png" becomes "logo.png". That name is looked up in an images
                        // folder under the user's Personal folder.
                        var pictureName = SessionDispatcher.SharedSession.CurrentConfig.ReceiptPictureUrl
                            .Split('/').Last();
                        var pathToPicture =
                            $@"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}{Path.DirectorySeparatorChar}BlitzKasseImages{Path.DirectorySeparatorChar}{pictureName}";

                        // A missing file leaves pictureBytes null, and read errors are swallowed,
                        // so the receipt then prints without a picture.
                        if (File.Exists(pathToPicture)) pictureBytes = PicturePrint.GetBytesFromFile(pathToPicture);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                // With PrintTseQr off, the fiscal QR is dropped for printing only; the signature
                // fields on newBon are kept.
                if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr)
                    fiscalQr = null;

                // The receipt is inserted only after signing. A false result answers Conflict
                // before stock changes, printing, order-item removal and logging.
                if (!await ReceiptModule.InsertReceipt(newBon)) return new Response {StatusCode = HttpStatusCode.Conflict};

                // Stock counters of the sold products are lowered only after the receipt was
                // stored.
                await PaymentModule.DecrementSoldProductsConsisted(orderProducts);

                // All print and drawer steps share one try whose catch swallows every error. A
                // failed print never changes the response, but it does skip the print steps after
                // it.
                try
                {
                    var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                    try
                    {
                        local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    // requestAddress is handed to PrintToHttp for each printout below.
                    var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");


                    // In Rksv mode the templates also receive RksvTrainingMode; the request flags
                    // decide which documents print.
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                    {
                        // The regular receipt prints only when none of NoPrint, AllowanceReceipt
                        // and ShipmentReceipt is set.
                        if (!obj.NoPrint && !obj.AllowanceReceipt && !obj.ShipmentReceipt)
                        {
                            // The level detail name and the active user's name go onto the
                            // receipt, together with the customer and the optional picture.
                            var printData = await TemplateParser.SendReceipt(newBon, session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, false, fiscalQr,
                                SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, obj.ActiveCustomer, false,
                                pictureBytes);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);
                        }

                        // AllowanceReceipt and ShipmentReceipt are checked separately, so a
                        // request with both prints both documents.
                        if (obj.AllowanceReceipt)
                        {
                            var printData = await TemplateParser.SendAllowanceReceipt(newBon, session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, fiscalQr,
                                SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, obj.ActiveCustomer,
                                pictureBytes);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);
                        }

                        // In Rksv mode a shipment sale prints only the shipment receipt, and the
                        // address is copied onto newBon before rendering.
                        if (obj.ShipmentReceipt)
                        {
                            newBon.ShippingAdress = obj.ShipmentAddress;
                            var printData = await TemplateParser.SendShipmentReceipt(newBon, session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, fiscalQr,
                                SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, obj.ActiveCustomer,
                                pictureBytes);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);
                        }
                    }
                    else
                    {
                        // Outside Rksv mode the same selection applies, with named optional
                        // arguments and no training-mode flag.
                        if (!obj.NoPrint && !obj.AllowanceReceipt && !obj.ShipmentReceipt)
                        {
                            var printData = await TemplateParser.SendReceipt(newBon, session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, false, fiscalQr,
                                activeCustomer: obj.ActiveCustomer, image: pictureBytes);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;

                            request.PrintToHttp(requestAddress);
                        }

                        if (obj.AllowanceReceipt)
                        {
                            var printData = await TemplateParser.SendAllowanceReceipt(newBon, session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, fiscalQr, activeCustomer: obj.ActiveCustomer,
                                image: pictureBytes);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;

                            request.PrintToHttp(requestAddress);
                        }

                        // Outside Rksv mode a shipment sale prints two documents. The first is a
                        // regular receipt rendered before ShippingAdress is set on newBon; the
                        // second is a shipment receipt rendered after it, which gets no picture.
                        if (obj.ShipmentReceipt)
                        {
                            var printData = await TemplateParser.SendReceipt(newBon, session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, false, fiscalQr, activeCustomer: obj.ActiveCustomer,
                                image: pictureBytes);


                            newBon.ShippingAdress = obj.ShipmentAddress;
                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);

                            var shipmentPrintData = await TemplateParser.SendShipmentReceipt(newBon,
                                session.ActiveLevelDetail.Name,
                                session.ActiveUser.Name, fiscalQr, activeCustomer: obj.ActiveCustomer);

                            var shipmentRequest = new PrintRequest {Payload = shipmentPrintData};
                            var shipmentDriver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            shipmentRequest.PrinterName = shipmentDriver.WinHandle;
                            shipmentRequest.PrintToHttp(requestAddress);
                        }
                    }

                    // With NoPrint set and a CashDrawerPort containing "angeschlossen" in any
                    // letter case, only the drawer is opened. The payload is the driver's init
                    // command twice, then its open-drawer command. A null CashDrawerPort throws
                    // here and is swallowed by the surrounding catch.
                    if (obj.NoPrint && SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort.ToLower()
                        .Contains("angeschlossen"))
                    {
                        var driver =
                            await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                                .DefaultPrinterId);
                        var command = new List<byte>();

                        command.AddRange(driver.InitPrinterCommand);
                        command.AddRange(driver.InitPrinterCommand);

                        command.AddRange(driver.OpenCashDrawerCommand);

                        var request = new PrintRequest {Payload = command.ToArray(), PrinterName = driver.WinHandle};

                        request.PrintToHttp(requestAddress);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                // The order items that made up the sale are removed from last to first. Each one
                // goes through OrderItemsModule, is dropped from the shared Orders by Id, and its
                // ProductCount is subtracted from matching products' ProductConsisted, so a count
                // of 3 turns 10 into 7. A failure skips only the rest of that one item.
                for (var i = obj.OrderPrecursors.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        await OrderItemsModule.RemoveOrderItem(obj.OrderPrecursors[i], session, false);
                        // The lambdas capture i but run immediately, so each one sees the current
                        // index.
                        SessionDispatcher.SharedSession.Orders.RemoveAll(x =>
                            x.Id == obj.OrderPrecursors[i].Id);

                        SessionDispatcher.SharedSession.Products.Where(x => x.Id == obj.OrderPrecursors[i].ProductId)
                            .ForEach(y => y.ProductConsisted -= obj.OrderPrecursors[i].ProductCount);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // This work is handed to AsyncHelpers.RunBgLong without being awaited, so the log
                // and the response below do not wait for displays or export.
                AsyncHelpers.RunBgLong(async () =>
                {
                    // The customer display receives the receipt number over TCP at the caller's
                    // address, with "::1" mapped to localhost.
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay)
                    {
                        var customerDisplayConnection = new TcpCustomerDisplay(
                            Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort);

                        customerDisplayConnection.SendReceipt(newBon.ReceiptNumber);
                    }

                    // The camera controller is reached through the same TcpCustomerDisplay class,
                    // using TcpCameraControllerPort instead.
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                    {
                        var customerDisplayConnection = new TcpCustomerDisplay(
                            Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort);

                        customerDisplayConnection.SendReceipt(newBon.ReceiptNumber);
                    }

                    // Export errors are only written to the console, because the sale is already
                    // stored at this point.
                    if (SessionDispatcher.SharedSession.CurrentConfig.ReceiptToDatevExport)
                        try
                        {
                            var datevExport = new ExportToDatev(SessionDispatcher.SharedSession.CurrentConfig);

                            datevExport.GenerateReceiptExport(newBon, SessionDispatcher.SharedSession.TaxRates);
                        }
                        catch (Exception)
                        {
                            Console.WriteLine(@"Export failed!");
                        }
                });
                // ChangedValue records the new receipt number.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "RECEIPT_REGULAR",
                    EntryType = "110",
                    OriginalValue = "REGULAR",
                    ChangedValue = newBon.ReceiptNumber
                });

                // The stored receipt, with its signature and secure-element fields, is returned as
                // JSON.
                return Response.AsJson(newBon);
            });

            // Shop variant of ExecuteReceipt. It does no session or customer lookup, loads no
            // picture, and puts SHOP BESTELLUNG in place of the level and user names on printouts.
            // Numbering, signing, insert, stock, printing and background steps follow the same
            // order and rules as ExecuteReceipt.
            Post("/ExecuteShopReceipt", async _ =>
            {
                var str =
                    new StreamReader(Request.Body).ReadToEnd();

                var obj = JsonConvert.DeserializeObject<ReceiptWrapper>(str);

                // Same non-null shipment-address normalisation as in ExecuteReceipt.
                if (obj.ShipmentAddress is null)
                    obj.ShipmentAddress = string.Empty;

                var order = obj.Order;
                // As in ExecuteReceipt, the number is requested before the empty-product check,
                // and Date is set twice.
                var receiptNumber = await ReceiptModule.GetNextReceiptNumber();
                order.ReceiptNumber = receiptNumber;
                obj.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
                var orderProducts = obj.OrderProducts;

                // An empty product list ends the request with an empty Receipt before any signing.
                if (orderProducts.Count == 0) return Response.AsJson(new Receipt());

                foreach (var soldProduct in orderProducts)
                {
                    soldProduct.ReceiptNumber = obj.Order.ReceiptNumber;
                }

                byte[] fiscalQr = null;

                obj.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);

                var newBon = await ReceiptModule.MakeNewReceipt(obj.Order, orderProducts);

                if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                {
                    Console.WriteLine(@"RKSV");
                    if (Rksv.RksvPresent())
                    {
                        if (SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
                        {
                            // A pending collection receipt is created with a new CompositeSession
                            // whose user has Id -1 and Name SHOPORDER, because this route has no
                            // caller session.
                            var shopSession = new CompositeSession() { SessionUser = new User() { Id = -1, Name = "SHOPORDER"} };

                            await Rksv.CreateRksvCollectionReceiptAsync(shopSession, Request.UserHostAddress);
                        }
                    }

                    // Same Key and Value use as in ExecuteReceipt: Key[0] is the signature, keys 1
                    // to 3 form Comment, and Value is the QR.
                    var rksvResult = await Rksv.RksvTransactionAsync(orderProducts);

                    newBon.Comment = $"{rksvResult.Key[1]}_{rksvResult.Key[2]}_{rksvResult.Key[3]}";

                    newBon.ReceiptsSignature = $"{rksvResult.Key[0]}";

                    fiscalQr = rksvResult.Value;
                }
                else
                {
                    // The TSE path matches ExecuteReceipt's, including the 2000 ms window, the
                    // non-zero Result exception and the 12-digit LogTime rule.
                    try
                    {
                        //Swissbit 
                        if (SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse)
                        {
                            var status =
                                TseModule.InitSwissStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession
                                    .CurrentConfig.TseIpAddress)
                                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                    : Request.UserHostAddress);
                            newBon.SecureElementPublicKey = status.PublicKey;

                            newBon.SecureElementEndTime = obj.Order.Date;
                            newBon.SecureElementStartTime = obj.Order.Date - 2000;
                        }
                        else
                        {
                            var status =
                                TseModule.InitTseStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession
                                    .CurrentConfig.TseIpAddress)
                                    ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                    : Request.UserHostAddress);
                            newBon.SecureElementPublicKey = status.PublicKey;
                            newBon.SecureElementAlgorithm = status.SignatureAlgorithm;

                            newBon.SecureElementEndTime = obj.Order.Date;
                            newBon.SecureElementStartTime = obj.Order.Date - 2000;
                        }

                        var tseData = TseHelpers.GenerateTransactionData(orderProducts, obj.Order.PaymentMode);

                        var transactionResult = TseConnector.TseTransaction(tseData,
                            !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress)
                                ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress
                                : Request.UserHostAddress);

                        if (transactionResult.Result != 0)
                            throw new Exception();

                        newBon.ReceiptsSignature = transactionResult.SignatureValue;

                        newBon.SecureElementSequence = transactionResult.TransactionId;
                        newBon.SecureElementClient = SessionDispatcher.SharedSession.CurrentConfig.TseClientId;

                        if (transactionResult.LogTime == 0)
                            newBon.SecureElementLogTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
                        else
                        {
                            if (transactionResult.LogTime.ToString().Length < 12 + 1)
                                transactionResult.LogTime = long.Parse(transactionResult.LogTime + "000");

                            newBon.SecureElementLogTime = transactionResult.LogTime;
                        }

                        newBon.SecureElementCounter = transactionResult.SignatureCounter;
                        newBon.SecureElementSerial = transactionResult.SerialNumber;
                        newBon.TransactionData = tseData;
                        newBon.ReceiptsSignature = transactionResult.GetSignatureString(newBon);

                        fiscalQr = transactionResult.GetQrBytes(newBon).ToArray();
                    }
                    catch (Exception)
                    {
                        // Same refusal when TseInitialized is set, and the same continuation with
                        // the marker signature otherwise.
                        newBon.ReceiptsSignature = "TSE ConnectionFailed";

                        if (SessionDispatcher.SharedSession.CurrentConfig.TseInitialized)
                        {
                            return Response.AsJson(new Receipt
                            {
                                ReceiptsSignature = "TSE ConnectionFailed"
                            });
                        }
                    }
                }

                if (!SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr)
                    fiscalQr = null;

                // Conflict when the insert fails, before stock changes and printing.
                if (!await ReceiptModule.InsertReceipt(newBon)) return new Response {StatusCode = HttpStatusCode.Conflict};

                await PaymentModule.DecrementSoldProductsConsisted(orderProducts);

                // The print block mirrors ExecuteReceipt's, with the fixed shop names and no
                // picture argument.
                try
                {
                    var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                    try
                    {
                        local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");


                    if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                    {
                        if (!obj.NoPrint && !obj.AllowanceReceipt && !obj.ShipmentReceipt)
                        {
                            var printData = await TemplateParser.SendReceipt(newBon, @"SHOP BESTELLUNG",
                                @"SHOP BESTELLUNG", false, fiscalQr,
                                SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, obj.ActiveCustomer);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);
                        }

                        if (obj.AllowanceReceipt)
                        {
                            var printData = await TemplateParser.SendAllowanceReceipt(newBon, @"SHOP BESTELLUNG",
                                @"SHOP BESTELLUNG", fiscalQr,
                                SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, obj.ActiveCustomer);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);
                        }

                        if (obj.ShipmentReceipt)
                        {
                            newBon.ShippingAdress = obj.ShipmentAddress;
                            var printData = await TemplateParser.SendShipmentReceipt(newBon, @"SHOP BESTELLUNG",
                                @"SHOP BESTELLUNG", fiscalQr,
                                SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, obj.ActiveCustomer);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);
                        }
                    }
                    else
                    {
                        if (!obj.NoPrint && !obj.AllowanceReceipt && !obj.ShipmentReceipt)
                        {
                            var printData = await TemplateParser.SendReceipt(newBon, @"SHOP BESTELLUNG",
                                @"SHOP BESTELLUNG", false, fiscalQr,
                                activeCustomer: obj.ActiveCustomer);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;

                            request.PrintToHttp(requestAddress);
                        }

                        if (obj.AllowanceReceipt)
                        {
                            var printData = await TemplateParser.SendAllowanceReceipt(newBon, @"SHOP BESTELLUNG",
                                @"SHOP BESTELLUNG",fiscalQr, activeCustomer: obj.ActiveCustomer);

                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;

                            request.PrintToHttp(requestAddress);
                        }

                        // Outside Rksv mode there are again two documents: a regular receipt, then
                        // a shipment receipt rendered after the address is set.
                        if (obj.ShipmentReceipt)
                        {
                            var printData = await TemplateParser.SendReceipt(newBon, @"SHOP BESTELLUNG",
                                @"SHOP BESTELLUNG", false, fiscalQr, activeCustomer: obj.ActiveCustomer);


                            newBon.ShippingAdress = obj.ShipmentAddress;
                            var request = new PrintRequest {Payload = printData};
                            var driver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            request.PrinterName = driver.WinHandle;
                            request.PrintToHttp(requestAddress);

                            var shipmentPrintData = await TemplateParser.SendShipmentReceipt(newBon,
                                @"SHOP BESTELLUNG", @"SHOP BESTELLUNG", fiscalQr, activeCustomer: obj.ActiveCustomer);

                            var shipmentRequest = new PrintRequest {Payload = shipmentPrintData};
                            var shipmentDriver =
                                await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession
                                    .CurrentConfig.DefaultPrinterId);
                            shipmentRequest.PrinterName = shipmentDriver.WinHandle;
                            shipmentRequest.PrintToHttp(requestAddress);
                        }
                    }

                    if (obj.NoPrint && SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort.ToLower()
                        .Contains("angeschlossen"))
                    {
                        var driver =
                            await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                                .DefaultPrinterId);
                        var command = new List<byte>();

                        command.AddRange(driver.InitPrinterCommand);
                        command.AddRange(driver.InitPrinterCommand);

                        command.AddRange(driver.OpenCashDrawerCommand);

                        var request = new PrintRequest {Payload = command.ToArray(), PrinterName = driver.WinHandle};

                        request.PrintToHttp(requestAddress);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                for (var i = obj.OrderPrecursors.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        // Precursors are removed with a new CompositeSession that carries a
                        // default ShoppingCart and an ActiveLevelDetail with Id -1850, since no
                        // caller session exists here.
                        var shopSession = new CompositeSession()
                        {
                            ShoppingCart = default,
                            ActiveLevelDetail = new LevelDetail() { Id = -1850 }
                        };

                        await OrderItemsModule.RemoveOrderItem(obj.OrderPrecursors[i], shopSession, false);
                        SessionDispatcher.SharedSession.Orders.RemoveAll(x =>
                            x.Id == obj.OrderPrecursors[i].Id);

                        SessionDispatcher.SharedSession.Products.Where(x => x.Id == obj.OrderPrecursors[i].ProductId)
                            .ForEach(y => y.ProductConsisted -= obj.OrderPrecursors[i].ProductCount);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // Same background display, camera and export steps as in ExecuteReceipt, not
                // awaited.
                AsyncHelpers.RunBgLong(async () =>
                {
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay)
                    {
                        var customerDisplayConnection = new TcpCustomerDisplay(
                            Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort);

                        customerDisplayConnection.SendReceipt(newBon.ReceiptNumber);
                    }

                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                    {
                        var customerDisplayConnection = new TcpCustomerDisplay(
                            Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort);

                        customerDisplayConnection.SendReceipt(newBon.ReceiptNumber);
                    }

                    if (SessionDispatcher.SharedSession.CurrentConfig.ReceiptToDatevExport)
                        try
                        {
                            var datevExport = new ExportToDatev(SessionDispatcher.SharedSession.CurrentConfig);

                            datevExport.GenerateReceiptExport(newBon, SessionDispatcher.SharedSession.TaxRates);
                        }
                        catch (Exception)
                        {
                            Console.WriteLine(@"Export failed!");
                        }
                });
                // Logged with the same RECEIPT_REGULAR entry as a point-of-sale receipt.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "RECEIPT_REGULAR",
                    EntryType = "110",
                    OriginalValue = "REGULAR",
                    ChangedValue = newBon.ReceiptNumber
                });

                return Response.AsJson(newBon);
            });

            // Prints an interim bill for the session. The receipt is built from the posted order
            // and lines; this handler fetches no number, runs no fiscal step and calls no
            // InsertReceipt. It always answers false.
            Post("/PrintTempReceipt", async _ =>
            {
                var requestBody =
                    new StreamReader(Request.Body).ReadToEnd();

                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var obj = JsonConvert.DeserializeObject<ReceiptWrapper>(requestBody);
                var session = SessionDispatcher.Sessions.Any()
                    ? // ReSharper disable once PossibleNullReferenceException
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // A missing session answers BadRequest before anything is built.
                if (session is null) return new Response {StatusCode = HttpStatusCode.BadRequest};

                var newBon = await ReceiptModule.MakeNewReceipt(obj.Order, obj.OrderProducts);

                var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                try
                {
                    local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    // ignored
                }

                var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");


                // The ZWISCHENRECHNUNG title and the session user's name are the only extra
                // template inputs.
                var printData = await TemplateParser.SendTempReceipt(newBon, @"ZWISCHENRECHNUNG", session.SessionUser.Name);

                var request = new PrintRequest {Payload = printData};
                var driver =
                    await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                        .DefaultPrinterId);
                request.PrinterName = driver.WinHandle;
                // Sent through PrintToHttp to localhost or the caller, following the 'local'
                // override.
                request.PrintToHttp(requestAddress);

                // ChangedValue stores the session user's name.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "RECEIPT_TEMP",
                    EntryType = "110",
                    OriginalValue = "TEMP",
                    ChangedValue = session.SessionUser.Name
                });

                return Response.AsJson(false);
            });

            // Prints a sample receipt from a fixed order with one item at 2.50 and tax 19. No
            // session, fiscal step, insert or log is involved, and it answers false.
            Get("/PrintTestReceipt", async _ =>
            {
                var receiptWrapper = new ReceiptWrapper();

                // Date is DateTime.MinValue converted to epoch milliseconds, a large negative
                // number. The order carries receipt number -66, while its line below carries -1.
                receiptWrapper.Order = new PaidOrders
                {
                    ShippingAdress = string.Empty,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.MinValue),
                    PaymentMode = PaidOrders.PaymentModeCasch,
                    PersonnelName = @"Chef",
                    LevelDetailId = 1,
                    LevelDetailText = @"Sofortverkauf",
                    PaymentOrdersNumber = @"TEST",
                    ReceiptNumber = @"-66",
                    ProductCount = 1,
                    Id = -1,
                    Paid = true,
                    OrderMode = 1,
                    PersonnelId = 1,
                    MoneyGiven = 2.50f,
                    Summ = 2.50f
                };

                // A single line with Count 1 at Price 2.50, matching the order's Summ of 2.50 and
                // ProductCount of 1.
                receiptWrapper.OrderProducts = new List<SoldProduct>
                {
                    new SoldProduct
                    {
                        Name = "TESTWARE",
                        Tax = 19,
                        CategoryId = -10,
                        CategoryName = "Testware",
                        StaticTax = true,
                        UserName = "Chef",
                        PaymentOrderNumber = "TEST",
                        ReceiptNumber = (-1).ToString(),
                        Count = 1,
                        Price = 2.50f,
                        ProductId = -1,
                        Date = DateUtility.ToMillisecondEpoch(DateTime.MinValue),
                        Id = -1,
                        TaxId = 1,
                        UserId = 1,
                        Mode = 1,
                        OrderIdName = "TEST"
                    }
                };

                var orderProducts = receiptWrapper.OrderProducts;

                // The sample goes through the same MakeNewReceipt call as real sales.
                var newBon = await ReceiptModule.MakeNewReceipt(receiptWrapper.Order, orderProducts);

                var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                try
                {
                    local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    // ignored
                }

                var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                // Printed with TESTRECHNUNG and Chef as the two names, with no QR or picture
                // argument.
                var printData = await TemplateParser.SendReceipt(newBon, @"TESTRECHNUNG", @"Chef");

                var request = new PrintRequest {Payload = printData};
                var driver =
                    await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                        .DefaultPrinterId);
                request.PrinterName = driver.WinHandle;

                // PrintToHttp targets localhost or the caller according to the 'local' override,
                // as in the other routes.
                request.PrintToHttp(requestAddress);

                return Response.AsJson(false);
            });

            // Same fixed sample as PrintTestReceipt, printed through the allowance template
            // instead.
            Get("/PrintTestAllowanceReceipt", async _ =>
            {
                var receiptWrapper = new ReceiptWrapper();

                receiptWrapper.Order = new PaidOrders
                {
                    ShippingAdress = string.Empty,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.MinValue),
                    PaymentMode = PaidOrders.PaymentModeCasch,
                    PersonnelName = @"Chef",
                    LevelDetailId = 1,
                    LevelDetailText = @"Sofortverkauf",
                    PaymentOrdersNumber = @"TEST",
                    ReceiptNumber = @"-66",
                    ProductCount = 1,
                    Id = -1,
                    Paid = true,
                    OrderMode = 1,
                    PersonnelId = 1,
                    MoneyGiven = 2.50f,
                    Summ = 2.50f
                };

                receiptWrapper.OrderProducts = new List<SoldProduct>
                {
                    new SoldProduct
                    {
                        Name = "TESTWARE",
                        Tax = 19,
                        CategoryId = -10,
                        CategoryName = "Testware",
                        StaticTax = true,
                        UserName = "Chef",
                        PaymentOrderNumber = "TEST",
                        ReceiptNumber = (-1).ToString(),
                        Count = 1,
                        Price = 2.50f,
                        ProductId = -1,
                        Date = DateUtility.ToMillisecondEpoch(DateTime.MinValue),
                        Id = -1,
                        TaxId = 1,
                        UserId = 1,
                        Mode = 1,
                        OrderIdName = "TEST"
                    }
                };

                // Built from the same order and line as the plain test receipt.
                var newBon = await ReceiptModule.MakeNewReceipt(receiptWrapper.Order, receiptWrapper.OrderProducts);

                var local = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;

                try
                {
                    local = bool.Parse(((string) Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    // ignored
                }

                var requestAddress = local ? "localhost" : Request.UserHostAddress.Replace("::1", "localhost");

                // SendAllowanceReceipt gets the same two names and no QR or picture argument.
                var printData = await TemplateParser.SendAllowanceReceipt(newBon, @"TESTRECHNUNG", @"Chef");

                var request = new PrintRequest {Payload = printData};
                var driver =
                    await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig
                        .DefaultPrinterId);
                request.PrinterName = driver.WinHandle;

                request.PrintToHttp(requestAddress);

                // Answers false, like the other test route.
                return Response.AsJson(false);
            });
        }
    }
}
