/*
 * Serves the self-service terminal pages and the HTTP endpoints that build, edit, pay for and
 * print an order held in a per-client session's shopping cart. Each cart endpoint looks up the
 * CompositeSession whose SessionId equals the "me" query value and answers BadRequest when none
 * matches. It then keeps the stored composite order items and the in-memory ShoppingCart in step.
 * Checkout goes through confirmWebOrder, which prints an order receipt on the caller's host and
 * saves the cart, or through confirmWebEcPayment, which has that host run a card payment and then
 * persists, balances, records a receipt, prints and removes the order items. Both checkouts end by
 * giving the session a new GUID, which the client must send on its next calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Converter;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using IxnoNo.Wrappers.Ecr;
using MoreLinq;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using HttpStatusCode = Nancy.HttpStatusCode;

namespace PrisaLor.Module
{
    /// <summary>
    /// Nancy module whose routes are all registered in the constructor; the private helper below is
    /// called only by the card-payment checkout.
    /// </summary>
    public sealed class TerminalModule : NancyModule
    {
        /// <summary>
        /// Marks every cart item as saldo and saves it, arranges the items by category, and has
        /// TemplateParser build per-printer jobs that are then sent in the background. An exception
        /// while building jobs is only written out, so printing and logging still run with whatever
        /// jobs were built, possibly none.
        /// </summary>
        private async Task BalanceReceiptsAsync(CompositeSession session)
        {
            /* ACCUMULATOR */
            var accumulator = new List<KeyValuePair<string, byte[]>>();

            try
            {
                // get all categories, which are saldo printable with orders
                var toBalanceList = session.ShoppingCart.ToList();

                // An empty cart returns here, which skips the background printing and the log
                // entry at the end.
                if (toBalanceList.Count == 0)
                {
                    return;
                }

                // Categories flagged NoOrderPrint are left out, so items in them never reach
                // toPrint; only items in listed categories or with a negative CategoryId are
                // printed.
                List<Category> catList = (await LorsaLio.Module.CategoriesModule.GetAllCategories()).Where(x => !x.NoOrderPrint).ToList();


                // do the printing job
                if (SessionDispatcher.SharedSession.CurrentConfig.PrintSaldoSingleProducts)
                {
                    // The flag is set and saved before any printing, so the items stay marked even
                    // when building or sending the receipt fails.
                    foreach (var item in toBalanceList)
                    {
                        if (item.IsSaldo == false)
                        {
                            item.IsSaldo = true;
                        }
                    }

                    // save the saldo flag
                    await OrderItemsModule.SaveOrderItems(toBalanceList);


                    // Splits each item into one entry per unit, so the receipt prints one line per
                    // product. For example, ProductCount 3 gives three entries of count 1, while
                    // counts of 1, 0 or below are added unchanged.
                    var singleItems = new List<CompositeOrderItem>();

                    foreach (var item in toBalanceList)
                    {
                        if (item.ProductCount != 1 && item.ProductCount > 0)
                        {
                            // get count
                            int count = item.ProductCount;

                            // add new item, for each product count once
                            for (int i = 0; i < count; i++)
                            {
                                // The JSON round trip yields a separate object, so setting
                                // ProductCount on the copy leaves the cart item with its original
                                // count.
                                var single = JsonConvert.DeserializeObject<CompositeOrderItem>(JsonConvert.SerializeObject(item));
                                single.ProductCount = 1;
                                singleItems.Add(single);
                            }
                        }
                        else
                        {
                            singleItems.Add(item);
                        }
                    }

                    // sort the products
                    List<CompositeOrderItem> toPrint = new List<CompositeOrderItem>();

                    // sort by category for all available products
                    foreach (Category cat in catList)
                    {
                        // toPrint follows the order of catList; an item whose non-negative
                        // CategoryId matches no listed category is not added.
                        toPrint.AddRange(singleItems.Where(x => x.CategoryId == cat.Id));
                    }

                    // finally get the orphaned products
                    toPrint.AddRange(singleItems.Where(x => x.CategoryId < 0));

                    // get necessary data
                    var levelName = session.ActiveLevelDetail.Name;
                    // The table name comes from ActiveLevel and the level name from
                    // ActiveLevelDetail, and both go to the template together with the user name.
                    var tableName = session.ActiveLevel.Name;
                    var waiterName = session.SessionUser.Name;

                    var printerList = await PrintersInCategoryModule.GetAllPrintersInCategories();

                    // The returned jobs replace the empty accumulator and are sent after the try
                    // block.
                    accumulator = await TemplateParser.SendBalanceReceipt(levelName, tableName, waiterName, printerList, toPrint);
                }
                else
                {
                    // Same flag-and-save step as the other branch, but here items keep their
                    // grouped counts instead of being split per unit.
                    foreach (var item in toBalanceList)
                    {
                        if (item.IsSaldo == false)
                        {
                            item.IsSaldo = true;
                        }
                    }


                    // save the saldo flag
                    await OrderItemsModule.SaveOrderItems(toBalanceList);


                    /*
                     * sort the products
                     */
                    var toPrint = new List<OrderItem>();

                    // sort by category for all available products
                    foreach (Category cat in catList)
                    {
                        // Uses the cart items themselves, so a count of 3 stays one line with
                        // count 3.
                        toPrint.AddRange(toBalanceList.Where(x => x.CategoryId == cat.Id));
                    }

                    // finally get the orphaned products
                    toPrint.AddRange(toBalanceList.Where(x => x.CategoryId < 0));

                    // A failure here is caught locally, so the accumulator stays empty and the
                    // outer catch never sees it.
                    try
                    {
                        // get all printers in categories
                        List<PrintersInCategory> printerList = await PrintersInCategoryModule.GetAllPrintersInCategories();

                        accumulator = await TemplateParser.SendBalanceReceipt(session.ActiveLevelDetail.Name,
                            session.ActiveLevel.Name, session.SessionUser.Name, printerList, toPrint);
                    }
                    catch (Exception erf)
                    {
                        erf.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // After this, the method still goes on to the background print and the log entry.
                System.Console.WriteLine(ex);
            }
            

            /* ENDPRINT */
            AsyncHelpers.RunBgLong(async () =>
            {
                // Runs as a background task, so BalanceReceiptsAsync can return before any job is
                // sent. The host is chosen per job: the settings' device listener host when
                // LocalPrint is on, otherwise the caller's address with "::1" mapped to localhost.
                foreach (KeyValuePair<string, byte[]> printJob in accumulator)
                {
                    // set local or network printing
                    string printerHost = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint ? Program.Settings.DeviceListenerHost : Request.UserHostAddress.Replace("::1", "localhost");

                    // print async
                    HttpPrint.PrintToHttp(new PrintRequest { Payload = printJob.Value, PrinterName = printJob.Key }, printerHost);
                    
                    // When enabled, each job is followed by the printer's init and
                    // open-cash-drawer commands sent to the same printer, so a receipt split over
                    // several printers triggers each of them.
                    if (SessionDispatcher.SharedSession.CurrentConfig.RingBuzzerOnSentBalance)
                    {
                        var printerDriver = new PrinterDriver();

                        List<byte> buzzerCommand = new List<byte>();

                        buzzerCommand.AddRange(printerDriver.InitPrinterCommand);
                        buzzerCommand.AddRange(printerDriver.OpenCashDrawerCommand);

                        HttpPrint.PrintToHttp(new PrintRequest { Payload = buzzerCommand.ToArray(), PrinterName = printJob.Key }, printerHost);
                    }
                }
            });

            // log it
            LogModule.SaveLog(new LogEntry { Comment = "SALES_ORDER", EntryType = "110", OriginalValue = "BALANCE", ChangedValue = "TERMINAL" });
        }

        /// <summary>
        /// Registers the view routes and the cart and checkout endpoints; every POST except
        /// runEcReconciliation needs the session id in the "me" query value.
        /// </summary>
        public TerminalModule()
        {
            // These GET routes only render views and need no session.
            Get("/Terminal", _ => View["Terminal"]);
            Get("/Terminal2021", _ => View["indexTerminal"]);
            Get("/TerminalAlternative", _ => View["TerminalAlternative"]);
            Get("/TerminalLogin", _ => View["TerminalLogin"]);

            // Looks up a product by barcode, converts it into a composite order item for the
            // session, saves it and reloads it by the id that the save returns. The stored item is
            // then added to the cart and sent back as a one-element array.
            Post("/scanProductWebOrder", async _ =>
            {
                // Quote and slash characters are stripped from query values before they are used
                // as ids or barcodes.
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                var barcode = (Request.Query.barcode.Value.ToString() as string).Replace("\"", "").Replace("/", "");

                // Gives null when there are no sessions or no id matches, and both cases lead to
                // BadRequest.
                CompositeSession session = SessionDispatcher.Sessions.Any() ?
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    // The assignment evaluates to the status code, which Nancy turns into a
                    // response carrying only that status.
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // Only the first product with this barcode is used.
                Product productToSend = (await ProductsModule.GetProductsByBarcode(barcode)).FirstOrDefault();
                if (productToSend == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // The active category is set before conversion so that the converter sees it on
                // the session.
                session.ActiveCategory = await LorsaLio.Module.CategoriesModule.GetCategoryById(productToSend.CategoryId);

                // The cart receives the item as reloaded from storage rather than the converted
                // object.
                CompositeOrderItem orderItem = await CompositeOrderItemModule.GetCompositeOrderItemsById(
                    await CompositeOrderItemModule.SaveCompositeOrderItem(ProductOrderItemConverter.ToCompositeOrderItem(productToSend, session)));
                session.ShoppingCart.Add(orderItem);

                return Response.AsJson(new[] { orderItem }, HttpStatusCode.OK);
            });

            // Adds a product chosen in the UI, with a quantity in "qnt" and the optional "add" and
            // "supp" query values, using the request body bound as a Product.
            Post("/selectProductWebOrder", async _ =>
            {
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                var quantity = (Request.Query.qnt.Value.ToString() as string).Replace("\"", "").Replace("/", "");

                string additions;
                // Reading the optional value may throw when it is absent; the catch turns any such
                // failure into an empty string.
                try
                {
                    additions =
                        (Request.Query.add.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                }
                catch (Exception)
                {
                    additions = string.Empty;
                }

                string supplement;
                try
                {
                    supplement =
                        (Request.Query.supp.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                }
                catch (Exception)
                {
                    supplement = string.Empty;
                }

                CompositeSession session = SessionDispatcher.Sessions.Any() ? 
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // The price from the body is kept only when the stored product has a variable
                // price, and tax values always come from storage. First throws when the posted id
                // is unknown.
                Product fromJson = this.Bind<Product>();
                var storedProduct = (await LorsaLio.Module.ProductsModule.GetAllProducts()).First(prod => prod.Id == fromJson.Id);
                if (!storedProduct.HasVariablePrice) fromJson.Price = storedProduct.Price;
                fromJson.TaxId = storedProduct.TaxId;
                fromJson.Tax = storedProduct.Tax;

                session.ActiveCategory = await LorsaLio.Module.CategoriesModule.GetCategoryById(fromJson.CategoryId);

                CompositeOrderItem newItem = ProductOrderItemConverter.ToCompositeOrderItem(fromJson, session);
                // The quantity must parse as an int, or the request fails here before anything is
                // saved.
                newItem.ProductCount = int.Parse(quantity);

                try
                {
                    // Expects ids each followed by ';' and drops the last character, so "4;7;"
                    // becomes ["4","7"]. Empty additions make Substring throw, which the empty
                    // catch turns into no additions; a bad id stops the loop but keeps the
                    // additions already added.
                    var adds = additions.Substring(0, additions.Length - 1).Split(';');

                    foreach (var single in adds)
                    {
                        // Ids not found in the shared additions list are skipped.
                        var found = SessionDispatcher.SharedSession.Additions.Find(x => x.Id == int.Parse(single));

                        if (found != null)
                        {
                            // Each addition is a new object copied from the shared entry, with
                            // Price taken from Price1 and With set to true.
                            var addition = new ProductAddition
                            {
                                Id = found.Id,
                                Color = found.Color,
                                Consisted = found.Consisted,
                                IsSelected = found.IsSelected,
                                SortId = found.SortId,
                                KitchenName = found.KitchenName,
                                Mode = found.Mode,
                                Name = found.Name,
                                Price = found.Price1,
                                With = true,
                                Without = false,
                            };

                            newItem.ProductAdditionsList.Add(addition);
                        }
                    }
                }
                catch (Exception)
                {
                }

                newItem.ProductSupplementName = supplement;

                // As in the barcode route, the saved item is reloaded by the returned id before it
                // goes into the cart.
                CompositeOrderItem item = await CompositeOrderItemModule.GetCompositeOrderItemsById(await CompositeOrderItemModule.SaveCompositeOrderItem(newItem));
                session.ShoppingCart.Add(item);

                return Response.AsJson(new[] { item }, HttpStatusCode.OK);
            });
            
            // Deletes the stored item named by the bound body, then removes the cart entry with
            // the same Id.
            Post("/deleteWebOrder", async _ =>
            {
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                CompositeSession session = SessionDispatcher.Sessions.Any() ?
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                CompositeOrderItem item = this.Bind<CompositeOrderItem>();

                await CompositeOrderItemModule.DeleteCompositeOrderItem(item);
                // If no cart entry has this Id, IndexOf returns -1 and RemoveAt throws after the
                // stored item has already been deleted.
                session.ShoppingCart.RemoveAt(session.ShoppingCart.IndexOf(session.ShoppingCart.FirstOrDefault(x => x.Id == item.Id)));

                return true;
            });

            Post("/clearWebOrders", async _ =>
            {
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                CompositeSession session = SessionDispatcher.Sessions.Any() ?
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // Every stored item is deleted before the cart itself is emptied.
                foreach (CompositeOrderItem item in session.ShoppingCart)
                {
                    await CompositeOrderItemModule.DeleteCompositeOrderItem(item);
                }

                session.ShoppingCart.Clear();

                return true;
            });

            // Saves the bound item and puts it in place of the cart entry with the same Id,
            // keeping its position.
            Post("/changeWebOrder", async a =>
            {
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                var element = this.Bind<CompositeOrderItem>();

                await CompositeOrderItemModule.SaveCompositeOrderItem(element);

                var toRemove = session.ShoppingCart.FirstOrDefault(x => x.Id == element.Id);
                // An Id that is not in the cart gives index -1 and the indexer throws after the
                // save has happened.
                session.ShoppingCart[session.ShoppingCart.IndexOf(toRemove)] = element;

                return true;
            });

            // Prints the cart as an order receipt through the print service at port 8005 on the
            // caller's host, then saves the cart items. Any failure is swallowed, and the cart is
            // cleared and the session renewed either way.
            Post("/confirmWebOrder", async _ =>
            {
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                CompositeSession session = SessionDispatcher.Sessions.Any() ?
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // finally save it
                try
                {
                    // The session id is passed in as the second argument to the receipt template.
                    var generatedReceipt = await TemplateParser.SendTerminalOrderReceipt("", sessionId, "Terminal", "", session.ShoppingCart.ToList());

                    HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") + ":8005/print");
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";

                    // The printer name is a fixed string passed through to the print service.
                    PrintRequest printReq = new PrintRequest { PrinterName = "@SysDefault", Payload = generatedReceipt };

                    using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(JsonConvert.SerializeObject(printReq));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // The body is read to the end so the request completes before the items are
                    // saved. A failed print skips the save.
                    HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                    {
                        var result = streamReader.ReadToEnd();
                    }

                    await CompositeOrderItemModule.SaveCompositeOrderItems(session.ShoppingCart.ToList());
                }
                catch (Exception)
                {
                }

                // initialize new session
                session.ShoppingCart.Clear();
                // The old id no longer matches, so later calls still using it get BadRequest.
                session.SessionId = Guid.NewGuid().ToString();

                return session.SessionId;
            });

            // Sends a zero-sum EcContainer with the configured terminal connection settings to the
            // PrepareFeigEcPayment endpoint on the caller's host. Returns BadRequest when the
            // reply reports Success false and Accepted otherwise; no session is needed.
            this.Get("/runEcReconciliation", async _ =>
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") + ":8005/PrepareFeigEcPayment");
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(new EcContainer
                    {
                        PaymentSum = 0,
                        Port = SessionDispatcher.SharedSession.CurrentConfig.EcTerminalPort,
                        NetworkZvt = SessionDispatcher.SharedSession.CurrentConfig.NetworkZvt,
                        ZvtIpAddress = SessionDispatcher.SharedSession.CurrentConfig.ZvtIpAddress,
                        ZvtNetworkPort = SessionDispatcher.SharedSession.CurrentConfig.ZvtNetworkPort
                    }));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                EcrZvtResponseWrapper response;
                using (StreamReader streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
                {
                    response = JsonConvert.DeserializeObject<EcrZvtResponseWrapper>(streamReader.ReadToEnd());

                    if (response.Success == false)
                    {
                        return new Response().StatusCode = HttpStatusCode.BadRequest;
                    }
                }

                return new Response().StatusCode = HttpStatusCode.Accepted;
            });

            // Charges the cart total by card through the print service host. On success it
            // persists and balances the items, builds and stores a receipt, notifies the
            // preparation monitor, prints, removes the order items and renews the session id.
            Post("/confirmWebEcPayment", async _ =>
            {
                var sessionId = (Request.Query.me.Value.ToString() as string).Replace("\"", "").Replace("/", "");
                CompositeSession session = SessionDispatcher.Sessions.Any() ?
                    SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // ZvtEmbeddedTerminal chooses between the two payment endpoints on port 8005.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") +
                    (SessionDispatcher.SharedSession.CurrentConfig.ZvtEmbeddedTerminal ? ":8005/PrepareFeigEcPayment" : ":8005/PrepareEcPayment"));
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";

                using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // Turns the total into whole cents by formatting it with two decimals and
                    // removing separators. For example, 1234.5 becomes "1,234.50" and then 123450.
                    streamWriter.Write(JsonConvert.SerializeObject(new EcContainer { 
                        PaymentSum = int.Parse(session.ShoppingCart.Sum(x => x.FullPrice).ToString("N2", System.Globalization.CultureInfo.InvariantCulture).Replace(".", "").Replace(",", "")),
                        Port = SessionDispatcher.SharedSession.CurrentConfig.EcTerminalPort,
                        NetworkZvt = SessionDispatcher.SharedSession.CurrentConfig.NetworkZvt,
                        ZvtIpAddress = SessionDispatcher.SharedSession.CurrentConfig.ZvtIpAddress,
                        ZvtNetworkPort = SessionDispatcher.SharedSession.CurrentConfig.ZvtNetworkPort
                    }));
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                
                EcrZvtResponseWrapper response;
                string receiveResponseText;
                using (StreamReader streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()))
                {
                    receiveResponseText = streamReader.ReadToEnd();
                    response = JsonConvert.DeserializeObject<EcrZvtResponseWrapper>(receiveResponseText);

                    // A failed payment returns before anything is persisted, leaving the cart and
                    // session id unchanged so the client can retry.
                    if (response.Success == false)
                    {
                        return new Response().StatusCode = HttpStatusCode.BadRequest;
                    }
                }

                // persist all orders
                await CompositeOrderItemModule.SaveCompositeOrderItems(session.ShoppingCart.ToList());

                // do balancing
                await BalanceReceiptsAsync(session);

                // By this point the items are persisted and balanced; each sold product below gets
                // its category name, the shared payment order number and the receipt number.
                var newPaidProducts = new List<SoldProduct>();
                // A millisecond timestamp serves as the payment order number. The order's Date is
                // read again later and can differ by a few milliseconds.
                var paymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
                // The receipt number is a numeric string; it is parsed again below when deriving
                // the pickup number.
                var receiptNumber = await ReceiptModule.GetNextReceiptNumber();

                foreach (CompositeOrderItem item in session.ShoppingCart)
                {
                    // Each item's category is loaded one at a time inside the loop.
                    Category cat = await LorsaLio.Module.CategoriesModule.GetCategoryById(item.CategoryId);

                    SoldProduct newItem = PaymentModule.ToSoldProduct(item,
                        cat.Name, session);
                    newItem.PaymentOrderNumber = paymentOrdersNumber;
                    newItem.ReceiptNumber = receiptNumber;
                    newPaidProducts.Add(newItem);
                }

                // pickup number shown to the guest
                string takeAwayNumber = int.Parse(receiptNumber) >= 3
                    ? receiptNumber.Substring(Math.Max(0, receiptNumber.Length - 4))
                    : receiptNumber.PadLeft(3);

                // LevelDetailText holds the pickup number: receipts 3 and up show their last four
                // digits, so "12345" gives "2345", and lower ones are left-padded to three
                // characters, so "2" gives "  2". Summ and MoneyGiven are both the cart total, and
                // ShoppingCart[0] requires a non-empty cart.
                PaidOrders newOrder = new PaidOrders
                {
                    PaymentOrdersNumber = paymentOrdersNumber,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                    Summ = session.ShoppingCart.Sum(x => x.FullPrice),
                    PersonnelId = session.ActiveUser.Id,
                    PersonnelName = session.ActiveUser.Name,
                    MoneyGiven = session.ShoppingCart.Sum(x => x.FullPrice),
                    Paid = (true),
                    PaymentMode = "EC CARD",
                    LevelDetailId = session.ShoppingCart[0].TableId,
                    LevelDetailText = takeAwayNumber,
                    ProductCount = newPaidProducts.Sum(y => y.Count),
                    ReceiptNumber = receiptNumber
                };

                // make new receipt
                Receipt newReceipt = await ReceiptModule.MakeNewReceipt(newOrder, newPaidProducts);

                // persist new receipt
                await ReceiptModule.InsertReceiptAsync(newReceipt);

                // decrement all
                await PaymentModule.DecrementSoldProductsConsisted(newPaidProducts);

                // announce the order to the preparation monitor
                try
                {
                    // Monitor failures are ignored so that printing and cleanup still run.
                    TcpOrdersMonitor.SendAddNewOrderToPreparationList(takeAwayNumber);
                }
                catch (Exception)
                {
                }

                // begin print
                var generatedReceipt = await TemplateParser.SendWebOrderReceipt(newReceipt, takeAwayNumber);
                // The web order receipt goes to the caller's host under the fixed printer name.
                HttpPrint.PrintToHttp(new PrintRequest { PrinterName = "@SysDefault", Payload = generatedReceipt }, Request.UserHostAddress.Replace("::1", "localhost"));

                // When the payment reply carries printable text, it is split on CRLF, CR or LF and
                // rendered with the default printer driver as a second print.
                if (!string.IsNullOrWhiteSpace(response.PrintableBlob))
                {
                    var drv = await PrinterDriversModule.GetPrinterDriverById(StaticHelpers.StaticConfig.DefaultPrinterId);
                    var generated = TemplateParser.GetRawPrint(Regex.Split(response.PrintableBlob, "\r\n|\r|\n"), drv);

                    HttpPrint.PrintToHttp(new PrintRequest { PrinterName = "@SysDefault", Payload = generated }, Request.UserHostAddress.Replace("::1", "localhost"));
                }
                // end print

                List<CompositeOrderItem> precursors = new List<CompositeOrderItem>(session.ShoppingCart.ToList());

                // Walks a copy of the cart backwards, so changes that RemoveOrderItem makes to the
                // cart do not disturb the loop. A failure for one item skips only that item.
                for (int i = precursors.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        // The false flag and the session are passed straight to RemoveOrderItem.
                        await OrderItemsModule.RemoveOrderItem(precursors[i], session, false);
                        // The item is also dropped from the shared Orders list by Id.
                        SessionDispatcher.SharedSession.Orders.RemoveAll(x => x.Id == precursors[i].Id);
                        // Every shared product with a matching ProductId has its ProductConsisted
                        // lowered by the item's count.
                        SessionDispatcher.SharedSession.Products.Where(x => x.Id == precursors[i].ProductId)
                            .ForEach(y => y.ProductConsisted -= precursors[i].ProductCount);
                    }
                    catch (Exception)
                    {
                    }
                }

                // initialize new session
                session.SessionId = Guid.NewGuid().ToString();

                // The cart is not cleared here; the client receives the new session id, and the
                // old one now gets BadRequest.
                return session.SessionId;
            });
        }
    }
}
