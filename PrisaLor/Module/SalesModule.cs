/*
 * Serves the sales screen's HTTP POST routes: adding products to a table, saving and cancelling
 * order items, splitting quantities, and balancing a table or an online order into printed
 * receipts. Most routes first resolve the caller's session from the "me" query value. Most then
 * change two copies of the orders together: storage, through the CompositeOrderItemModule and
 * OrderItemsModule calls, and the in-memory list SessionDispatcher.SharedSession.Orders, which the
 * routes keep in step by adding, replacing, removing or reloading entries. Balance printing,
 * cancellation slips and updates to the TCP customer display or camera controller are handed to
 * AsyncHelpers.RunBgLong after the main work. Most routes then write a SALES_ORDER log entry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using IxnoNo;
using IxnoNo.Wrappers;
using LorsaLio.Module;
using PrisaLor.Model;
using PrisaLor.Utility;
using System.Linq;
using System;
using LorsaLio.Print;
using LorsaLio.Utility;
using LorsaLio;
using PrisaLor.Containers;

namespace PrisaLor.Module
{
    /// <summary>
    /// A Nancy module whose routes are all registered in the constructor; its other members are the
    /// two static helpers used by the product-selection and display routes.
    /// </summary>
    public sealed class SalesModule : NancyModule
    {
        /// <summary>
        /// Builds one order item from a product selection, stores it, and returns the stored copy
        /// read back by its OrderIdName. The session's category fields are set first, and the new
        /// item is numbered by the current size of the shared order list. It does not add the
        /// result to SharedSession.Orders; the /SelectProduct and /SelectProducts routes do that
        /// after it returns.
        /// </summary>
        public static async Task<CompositeOrderItem> SelectProductAsync(ProductOrderWrapper fromJson,
            CompositeSession session)
        {
            session.AllCategories = SessionDispatcher.SharedSession.Categories;
            session.ActiveCategory = await LorsaLio.Module.CategoriesModule.GetCategoryById(fromJson.Payload.CategoryId);
            // The fourth argument is the size of the shared list before this item is added, so a
            // list holding 4 items passes 4; the count passed here is fixed at 1 and is corrected
            // below when more were requested.
            var compositeOrder = await OrderItemsModule.AddOrderToListAsync(fromJson.Payload, session,
                SessionDispatcher.SharedSession.Orders.Count, fromJson.Supplement, 1, false);

            // Happy-hour pricing applies only when the configuration flag is on and the product
            // matches a current happy-hour entry; the computed price then replaces the one set by
            // AddOrderToListAsync, and MaxProductDiscount is cleared to 0 for such items.
            if (SessionDispatcher.SharedSession.CurrentConfig.UseHappyHour &&
                ProductsModule.IsNowProductHappyHour(fromJson.Payload, SessionDispatcher.SharedSession.HappyHours))
            {
                var calculatedHappyHourPrice =
                    ProductsModule.CalculateHappyHourPrice(fromJson.Payload,
                        SessionDispatcher.SharedSession.HappyHours);

                compositeOrder.ProductPrice = calculatedHappyHourPrice;
                compositeOrder.IsHappyHour = true;
                compositeOrder.MaxProductDiscount = 0;
            }

            // Counts of 0 or 1 leave ProductCount as AddOrderToListAsync returned it; only larger
            // counts overwrite it, so Count 3 gives ProductCount 3.
            if (fromJson.Count > 1)
                compositeOrder.ProductCount = fromJson.Count;

            await CompositeOrderItemModule.InsertCompositeOrderItem(compositeOrder);

            // Reading back by OrderIdName returns the record as stored rather than the object
            // built above.
            return await CompositeOrderItemModule.GetCompositeOrderItemsByOrderItemIdName(compositeOrder.OrderIdName);
        }

        /// <summary>
        /// Registers every route as an async lambda; each handler except /BalanceReceiptsByIdName
        /// checks for a session before doing anything.
        /// </summary>
        public SalesModule()
        {
            Post("/sendOrderItem", async (a) =>
            {
                // The session id is the "me" query value with all double quotes and slashes
                // stripped, so a value sent as a quoted string still matches a SessionId; the same
                // lookup opens most routes below.
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                // An unknown session answers 400: the assignment expression yields the
                // HttpStatusCode itself, which Nancy converts into the returned response.
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                // Saves the bound item as sent without touching SharedSession.Orders, then returns
                // every stored item for the session's active table rather than just the saved one.
                var fromJson = this.Bind<CompositeOrderItem>();
                await CompositeOrderItemModule.SaveCompositeOrderItem(fromJson);
                // Log entries in this module share the SALES_ORDER comment and entry type "110";
                // OriginalValue names the action and ChangedValue holds the item, user or order
                // data involved.
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "SEND",
                    ChangedValue = fromJson.ToString()
                });

                return (await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(session.ActiveLevelDetail.Id)).ToArray();
            });

            // Prints order snippets for the active table to the default printer, using only the
            // in-memory order list; it answers false when that list is empty and true once the
            // print request has been sent.
            this.Post<Response>("/PrintOrderSnippets", async (_) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                if (!SessionDispatcher.SharedSession.Orders.Any())
                    return Response.AsJson(false);

                // Keeps unbalanced items whose table id and table name both match the session's
                // active table.
                var orders =
                    SessionDispatcher.SharedSession.Orders.Where(x =>
                        !x.IsSaldo && x.TableId == session.ActiveLevelDetail.Id &&
                        x.TableName.Equals(session.ActiveLevelDetail.Name)).ToList();

                // When nothing matches, the whole shared list is printed instead, balanced items
                // included.
                if (orders.Count == 0)
                    orders = SessionDispatcher.SharedSession.Orders;

                var toPrint = await TemplateParser.CreateOrderSnippets(orders);
                // The printer comes from the configured DefaultPrinterId; its WinHandle is sent as
                // the printer name to the print server at the caller's own address, without the
                // LocalPrint choice used by the balance routes.
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(
                    SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);

                HttpPrint.PrintToHttp(new PrintRequest
                {
                    Payload = toPrint.ToArray(),
                    PrinterName = printerDriver.WinHandle
                }, Request.UserHostAddress);


                return Response.AsJson(true);
            });

            // Balances the active table: marks its items as balanced in memory and storage, builds
            // receipt data per printer through TemplateParser.SendBalanceReceipt, prints it in the
            // background and logs the user. It answers false when nothing is left to balance or
            // when any step inside the try block throws, and true otherwise.
            this.Post<Response>("/BalanceReceipts", async (_) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                // Key is the printer name and Value the raw bytes sent to it, as read by the print
                // loop below.
                var accumulator = new List<KeyValuePair<string, byte[]>>();

                try
                {
                    // The shared list is reloaded from storage first, so the selection below works
                    // on stored data rather than on changes made only in memory.
                    SessionDispatcher.SharedSession.Orders = await CompositeOrderItemModule.GetAllCompositeOrderItems();

                    // Unbalanced items of the active table in course order; this list is what gets
                    // saved and printed.
                    var toBalanceList = SessionDispatcher.SharedSession.Orders.Where(x =>
                        !x.IsSaldo &&
                        x.TableId == session.ActiveLevelDetail.Id).OrderBy(x => x.CourseNumber).ToList();

                    // For the table id -5000 items must also match the active table's name; every
                    // other id is matched by id alone.
                    if (session.ActiveLevelDetail.Id == -5000)
                        toBalanceList = toBalanceList.Where(x => x.TableName.Equals(session.ActiveLevelDetail.Name)).ToList();

                    if (toBalanceList.Count == 0)
                        return Response.AsJson(false);

                    // Flags every item of the table in memory, balanced or not, using the same id
                    // and name rule as above. toBalanceList holds references to these same
                    // objects, so its items are flagged here before they are saved. If a later
                    // step throws, these in-memory flags stay set while the request answers false.
                    foreach (var order in SessionDispatcher.SharedSession.Orders.Where(x =>
                                 x.TableId == session.ActiveLevelDetail.Id &&
                                 (session.ActiveLevelDetail.Id != -5000 || x.TableName.Equals(session.ActiveLevelDetail.Name))))
                        order.IsSaldo = true;

                    // Only categories without NoOrderPrint take part, and their order here sets
                    // the order of receipt lines below.
                    var categories = (await LorsaLio.Module.CategoriesModule.GetAllCategories()).Where(x => !x.NoOrderPrint).ToList();

                    // With PrintSaldoSingleProducts on, each multi-quantity item is split into
                    // single-quantity lines; otherwise each item prints as one line with its full
                    // quantity.
                    if (SessionDispatcher.SharedSession.CurrentConfig.PrintSaldoSingleProducts)
                    {
                        foreach (var order in toBalanceList)
                        {
                            if (!order.IsSaldo)
                                order.IsSaldo = true;
                        }

                        // Storage is updated before the receipt is built, so a failure while
                        // building the receipt still leaves the items saved as balanced.
                        await OrderItemsModule.SaveOrderItems(toBalanceList);

                        var singleBalanceList = new List<CompositeOrderItem>();
                        foreach (var order in toBalanceList)
                        {
                            // An item with ProductCount 3 becomes three copies with ProductCount
                            // 1; counts of exactly 1, and counts of 0 or below, are added
                            // unchanged as one line.
                            if (order.ProductCount != 1 && order.ProductCount > 0)
                            {
                                var iterations = order.ProductCount;
                                for (int i = 0; i < iterations; i++)
                                {
                                    // The JSON round trip makes an independent copy, so setting
                                    // ProductCount on it leaves the shared in-memory item
                                    // untouched.
                                    var single = JsonConvert.DeserializeObject<CompositeOrderItem>(JsonConvert.SerializeObject(order));
                                    single.ProductCount = 1;
                                    singleBalanceList.Add(single);
                                }
                            }
                            else
                            {
                                singleBalanceList.Add(order);
                            }
                        }

                        // Lines are grouped by category in the order of the categories list, then
                        // lines with a negative CategoryId are appended; a line with a
                        // non-negative CategoryId that is not among the listed categories is left
                        // out of the receipt.
                        List<CompositeOrderItem> toPrint = new List<CompositeOrderItem>();
                        foreach (var cat in categories)
                            toPrint.AddRange(singleBalanceList.Where(x => x.CategoryId == cat.Id));

                        toPrint.AddRange(singleBalanceList.Where(x => x.CategoryId < 0));

                        // The receipt header uses the active table's name, the active level's name
                        // and the session user's name; the result replaces the empty accumulator.
                        accumulator = await TemplateParser.SendBalanceReceipt(
                            session.ActiveLevelDetail.Name,
                            session.ActiveLevel.Name,
                            session.SessionUser.Name,
                            await PrintersInCategoryModule.GetAllPrintersInCategories(), toPrint, false);
                    }
                    else
                    {
                        foreach (var order in toBalanceList)
                        {
                            if (!order.IsSaldo)
                                order.IsSaldo = true;
                        }

                        await OrderItemsModule.SaveOrderItems(toBalanceList);

                        // Same category grouping as the single-product branch, but each item stays
                        // one line with its quantity; sorting by CourseNumber keeps course order
                        // inside each category group, since Where preserves order.
                        var flattenedOrders = toBalanceList.OrderBy(x => x.CourseNumber).ToList();
                        var toPrint = new List<OrderItem>();
                        foreach (var cat in categories)
                            toPrint.AddRange(flattenedOrders.Where(x => x.CategoryId == cat.Id));

                        toPrint.AddRange(flattenedOrders.Where(x => x.CategoryId < 0));

                        // A failure from SendBalanceReceipt is rethrown to the outer handler,
                        // which writes it to the console and answers false.
                        try
                        {
                            accumulator = await TemplateParser.SendBalanceReceipt(
                                session.ActiveLevelDetail.Name,
                                session.ActiveLevel.Name,
                                session.SessionUser.Name,
                                await PrintersInCategoryModule.GetAllPrintersInCategories(), toPrint, false);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    return Response.AsJson(false);
                }

                // Each receipt goes to the printer named by its key. The print server is the
                // configured DeviceListenerHost when LocalPrint is on, otherwise the caller's
                // address with the IPv6 loopback "::1" replaced by "localhost".
                AsyncHelpers.RunBgLong(async () =>
                {
                    foreach (var print in accumulator)
                    {
                        string printServerAddress = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint ? Program.Settings.DeviceListenerHost : Request.UserHostAddress.Replace("::1", "localhost");
                        HttpPrint.PrintToHttp(new PrintRequest
                        {
                            Payload = print.Value,
                            PrinterName = print.Key
                        }, printServerAddress);

                        // With RingBuzzerOnSentBalance on, the printer that just received a
                        // receipt is then sent the init command followed by the open-cash-drawer
                        // command from a new PrinterDriver; this happens once per receipt, so two
                        // receipts for one printer send it twice.
                        if (SessionDispatcher.SharedSession.CurrentConfig.RingBuzzerOnSentBalance)
                        {
                            var printerDriver = new PrinterDriver();
                            var cashBoxCommandSet = new List<byte>();
                            cashBoxCommandSet.AddRange(printerDriver.InitPrinterCommand);
                            cashBoxCommandSet.AddRange(printerDriver.OpenCashDrawerCommand);

                            HttpPrint.PrintToHttp(new PrintRequest
                            {
                                Payload = cashBoxCommandSet.ToArray(),
                                PrinterName = print.Key
                            }, printServerAddress);
                        }
                    }
                });

                // The log records the session user rather than the balanced items.
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "BALANCE",
                    ChangedValue = session.SessionUser
                        .ToString()
                });

                return Response.AsJson(true);
            });

            // Balances an online order instead of a table: the cleaned "me" value is matched
            // against OrderIdName, and no session is looked up. Unlike /BalanceReceipts it uses
            // the in-memory order list as it stands, without reloading it from storage; the
            // remaining steps match that route.
            this.Post<Response>("/BalanceReceiptsByIdName", async (_) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var accumulator = new List<KeyValuePair<string, byte[]>>();

                try
                {
                    var toBalanceList = SessionDispatcher.SharedSession.Orders.Where(x =>
                            !x.IsSaldo && x.OrderIdName == sessionId)
                        .OrderBy(x => x.CourseNumber).ToList();

                    if (toBalanceList.Count == 0)
                        return Response.AsJson(false);

                    // Flags every in-memory item carrying this OrderIdName, balanced or not; the
                    // items in toBalanceList are among them, so they are flagged before being
                    // saved.
                    foreach (var order in SessionDispatcher.SharedSession.Orders.Where(order =>
                                 order.OrderIdName == sessionId))
                        order.IsSaldo = true;

                    var categories = (await LorsaLio.Module.CategoriesModule.GetAllCategories()).Where(x => !x.NoOrderPrint).ToList();

                    if (SessionDispatcher.SharedSession.CurrentConfig.PrintSaldoSingleProducts)
                    {
                        foreach (var order in toBalanceList)
                        {
                            if (!order.IsSaldo)
                                order.IsSaldo = true;
                        }

                        await OrderItemsModule.SaveOrderItems(toBalanceList);

                        var singleBalanceList = new List<CompositeOrderItem>();
                        foreach (var order in toBalanceList)
                        {
                            // As in /BalanceReceipts, ProductCount 2 becomes two single lines,
                            // while counts of 1 or less stay one line.
                            if (order.ProductCount != 1 && order.ProductCount > 0)
                            {
                                var iterations = order.ProductCount;
                                for (int i = 0; i < iterations; i++)
                                {
                                    var single = JsonConvert.DeserializeObject<CompositeOrderItem>(JsonConvert.SerializeObject(order));
                                    single.ProductCount = 1;
                                    singleBalanceList.Add(single);
                                }
                            }
                            else
                            {
                                singleBalanceList.Add(order);
                            }
                        }

                        List<CompositeOrderItem> toPrint = new List<CompositeOrderItem>();
                        foreach (var cat in categories)
                            toPrint.AddRange(singleBalanceList.Where(x => x.CategoryId == cat.Id));

                        toPrint.AddRange(singleBalanceList.Where(x => x.CategoryId < 0));

                        // The receipt header uses "Online Bestellung " plus the order id name in
                        // both the table and level positions, and "Online Shop" as the user.
                        accumulator = await TemplateParser.SendBalanceReceipt(
                            "Online Bestellung " + sessionId,
                            "Online Bestellung " + sessionId,
                            "Online Shop",
                            await PrintersInCategoryModule.GetAllPrintersInCategories(), toPrint, false);
                    }
                    else
                    {

                        foreach (var order in toBalanceList)
                        {
                            if (!order.IsSaldo)
                                order.IsSaldo = true;
                        }

                        await OrderItemsModule.SaveOrderItems(toBalanceList);

                        // Same grouping as the single-product branch: categories in list order,
                        // then negative category ids, each group in course order.
                        var flattenedOrders = toBalanceList.OrderBy(x => x.CourseNumber).ToList();
                        var toPrint = new List<OrderItem>();
                        foreach (var cat in categories)
                            toPrint.AddRange(flattenedOrders.Where(x => x.CategoryId == cat.Id));

                        toPrint.AddRange(flattenedOrders.Where(x => x.CategoryId < 0));

                        try
                        {
                            accumulator = await TemplateParser.SendBalanceReceipt(
                                "Online Bestellung " + sessionId,
                                "Online Bestellung " + sessionId,
                                "Online Shop",
                                await PrintersInCategoryModule.GetAllPrintersInCategories(), toPrint, false);
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    return Response.AsJson(false);
                }

                // Printer choice, server address and the optional cash-drawer command work as in
                // /BalanceReceipts.
                AsyncHelpers.RunBgLong(async () =>
                {
                    foreach (var print in accumulator)
                    {
                        string printServerAddress = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint ? Program.Settings.DeviceListenerHost : Request.UserHostAddress.Replace("::1", "localhost");
                        HttpPrint.PrintToHttp(new PrintRequest
                        {
                            Payload = print.Value,
                            PrinterName = print.Key
                        }, printServerAddress);

                        if (SessionDispatcher.SharedSession.CurrentConfig.RingBuzzerOnSentBalance)
                        {
                            var printerDriver = new PrinterDriver();
                            var cashBoxCommandSet = new List<byte>();
                            cashBoxCommandSet.AddRange(printerDriver.InitPrinterCommand);
                            cashBoxCommandSet.AddRange(printerDriver.OpenCashDrawerCommand);

                            HttpPrint.PrintToHttp(new PrintRequest
                            {
                                Payload = cashBoxCommandSet.ToArray(),
                                PrinterName = print.Key
                            }, printServerAddress);
                        }
                    }
                });

                // Logged under the fixed user text "Online Shop", as this route has no session
                // user.
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "BALANCE",
                    ChangedValue = "Online Shop"
                });

                return Response.AsJson(true);
            });

            // Adds one product selection to the active table and returns the stored item as a JSON
            // string.
            Post("/SelectProduct", async (a) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                var fromJson = this.Bind<ProductOrderWrapper>();

                // When CheckProductConsisted is on and the product has a positive CategoryId,
                // CheckAndShowMessagesProductConsisted must accept the product, the current shared
                // orders and the requested count; otherwise the handler returns null before
                // anything is stored.
                if (SessionDispatcher.SharedSession.CurrentConfig.CheckProductConsisted && fromJson.Payload.CategoryId > 0 && !OrderItemsModule.CheckAndShowMessagesProductConsisted(fromJson.Payload, SessionDispatcher.SharedSession.Orders, fromJson.Count)) return null; 

                // SelectProductAsync stores the item before the display update below, so the
                // table's items read from storage for the display already include it.
                var result = await SelectProductAsync(fromJson, session);

                // The customer display and the camera controller receive the same text from
                // DisplayOrderItemsString, each through a TcpCustomerDisplay at the caller's
                // address on its own configured port; the table's items are read from storage
                // separately for each.
                if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay ||
                    SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                {
                    AsyncHelpers.RunBgLong(async () =>
                    {
                        if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay)
                            new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                                    SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort)
                                .SendOrders(DisplayOrderItemsString(
                                    await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(
                                        session.ActiveLevelDetail
                                            .Id)));
                        if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                            new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                                    SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort)
                                .SendOrders(DisplayOrderItemsString(
                                    await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(
                                        session.ActiveLevelDetail
                                            .Id)));
                    });
                }

                // The stored item is appended to the shared list here because SelectProductAsync
                // leaves that list unchanged.
                SessionDispatcher.SharedSession.Orders.Add(result);

                string resultJson = JsonConvert.SerializeObject(result);
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "SELECT_PRODUCT",
                    ChangedValue = resultJson
                });

                return resultJson;
            });

            // The handler body matches /SelectProduct; a quantity above 1 in the wrapper's Count
            // reaches the stored item through SelectProductAsync.
            Post("/SelectProducts", async (a) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                var fromJson = this.Bind<ProductOrderWrapper>();

                if (SessionDispatcher.SharedSession.CurrentConfig.CheckProductConsisted && fromJson.Payload.CategoryId > 0 && !OrderItemsModule.CheckAndShowMessagesProductConsisted(fromJson.Payload, SessionDispatcher.SharedSession.Orders, fromJson.Count)) return null;

                var result = await SelectProductAsync(fromJson, session);

                if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay ||
                    SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                {
                    AsyncHelpers.RunBgLong(async () =>
                    {
                        if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay)
                            new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                                    SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort)
                                .SendOrders(DisplayOrderItemsString(
                                    await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(
                                        session.ActiveLevelDetail
                                            .Id)));
                        if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                            new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                                    SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort)
                                .SendOrders(DisplayOrderItemsString(
                                    await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(
                                        session.ActiveLevelDetail
                                            .Id)));
                    });
                }

                SessionDispatcher.SharedSession.Orders.Add(result);

                string resultJson = JsonConvert.SerializeObject(result);

                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "SELECT_PRODUCT",
                    ChangedValue = resultJson
                });

                return resultJson;
            });

            // Replaces each posted item with ProductCount new items produced by
            // OrderItemsModule.RegenerateOrderItemId, saves them, deletes the posted originals
            // when the save reports a non-zero result, and then reloads the shared list from
            // storage.
            this.Post<Response>("/FlattenOrdersQuantity", async (_) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                var fromJson = this.Bind<List<CompositeOrderItem>>();
                // The starting number is the count of in-memory items on the active table, not the
                // highest course number among them.
                var lastCourse = SessionDispatcher.SharedSession.Orders
                    .Where(x => x.TableId == session
                        .ActiveLevelDetail
                        .Id).ToList().Count;
                var newItems = new List<CompositeOrderItem>();

                foreach (var order in fromJson)
                {
                    
                    // Trace: starting from 3 with one posted item of ProductCount 3, this step
                    // gives 4 and the inner steps add 0, 1 and 2, so the new items get 4, 5 and 7;
                    // a second posted item would then start from 8.
                    lastCourse = lastCourse + 1;

                    for (int i = 0; i < order.ProductCount; i++)
                    {
                        lastCourse = lastCourse + i;
                        // Every copy is generated from the same posted item, the session and the
                        // current number.
                        newItems.Add(OrderItemsModule.RegenerateOrderItemId(order,
                            session, lastCourse));
                    }
                }

                var resultOk = await CompositeOrderItemModule.SaveCompositeOrderItems(newItems);

                // The originals are deleted only after the new items were saved with a non-zero
                // result; on zero they stay in storage next to whatever was saved.
                if(resultOk != 0)
                {
                    foreach (var order in fromJson)
                    {
                        await CompositeOrderItemModule.DeleteCompositeOrderItem(order);
                    }
                }

                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "FLATTEN",
                    ChangedValue = session.SessionUser
                        .ToString()
                });

                // Replacing the shared list with a fresh read from storage brings memory in line
                // with the inserts and deletes above; .Result waits for that read synchronously.
                SessionDispatcher.SharedSession.Orders = CompositeOrderItemModule.GetAllCompositeOrderItems().Result;
                return Response.AsJson(true);
            });

            // Saves a new or edited composite item and mirrors the stored copy into the shared
            // list; without a session it returns null.
            this.Post<string>("/SaveCompositeOrder", async (a) =>
            {
                if (SessionDispatcher.GetSession(this) == null)
                    return null;

                var fromJson = this.Bind<CompositeOrderItem>();
                await CompositeOrderItemModule.SaveCompositeOrderItem(fromJson);
                var savedOrder = await CompositeOrderItemModule.GetCompositeOrderItemsByOrderItemIdName(fromJson.OrderIdName);

                // Id 0 marks an item not yet stored, so the saved copy is appended. Any other Id
                // replaces the in-memory entry with that Id at the same position; First throws
                // InvalidOperationException when no such entry is in memory, after the save has
                // already happened.
                if (fromJson.Id == 0)
                {
                    SessionDispatcher.SharedSession.Orders.Add(savedOrder);
                }
                else
                {
                    SessionDispatcher.SharedSession.Orders[
                            SessionDispatcher.SharedSession.Orders.IndexOf(SessionDispatcher.SharedSession.Orders
                                .First(x => x.Id == fromJson.Id))]
                        = savedOrder;
                }

                string resultJson = JsonConvert.SerializeObject(savedOrder);
                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "COMPOSITE",
                    ChangedValue = resultJson
                });

                return resultJson;
            });

            // Records a list of returned items, then clears the active table in storage through
            // RemoveAllOrderItems and in memory, where every item with the active table's id is
            // removed regardless of table name.
            this.Post<Response>("/BulkInsertCancellations", async (_) =>
            {
                string sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId));
                if (session == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                var fromJson = this.Bind<List<ReturnedOrderItem>>();
                await ReturnedOrderItemsModule.BulkInsertReturns(fromJson);
                await OrderItemsModule.RemoveAllOrderItems(session);
                SessionDispatcher.SharedSession.Orders.RemoveAll(x => x.TableId == session.ActiveLevelDetail.Id);

                // The display and camera controller are only told that a cancellation happened; no
                // item list is sent.
                AsyncHelpers.RunBgLong(async () =>
                {
                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay)
                    {
                        new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort).SendCancelation();
                    }

                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                    {
                        new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort).SendCancelation();
                    }
                });

                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "BULK_CANCELLATION",
                    ChangedValue = session.SessionUser
                        .ToString()
                });

                return Response.AsJson(true);
            });

            // Cancels a single item: the return record is stored first, then the item is looked up
            // in memory by ItemIdName, removed from the shared list and deleted from storage.
            this.Post<Response>("/InsertCancellation", async (_) =>
            {
                if (SessionDispatcher.GetSession(this) == null)
                    return new Response().StatusCode = HttpStatusCode.BadRequest;

                var fromJson = this.Bind<ReturnedOrderItem>();
                await ReturnedOrderItemsModule.InsertReturnedOrderItem(fromJson);

                // First throws when no in-memory item has this ItemIdName; by then the return
                // record is already inserted.
                var cancelledOrder = SessionDispatcher.SharedSession.Orders.First(x => x.ItemIdName.Equals(fromJson.ItemIdName));
                // RemoveAll drops every in-memory entry with this ItemIdName, while only the first
                // match is deleted from storage below.
                SessionDispatcher.SharedSession.Orders.RemoveAll(x => x.ItemIdName.Equals(fromJson.ItemIdName));
                await CompositeOrderItemModule.DeleteCompositeOrderItem(cancelledOrder);

                AsyncHelpers.RunBgLong(async () =>
                {
                    // Unless the return is an instant reversal, a countermand slip for the
                    // cancelled item is printed on every printer assigned to its category, through
                    // the print server at the caller's address; LocalPrint is not consulted here.
                    if (!fromJson.IsInstantReversal)
                    {
                        var payload = await TemplateParser.SendCountermand(new List<CompositeOrderItem>() { cancelledOrder });

                        foreach (var printersInCategory in await PrintersInCategoryModule.GetAllPrintersInCategoriesByCategoryId(cancelledOrder.CategoryId))
                        {
                            HttpPrint.PrintToHttp(new PrintRequest
                            {
                                Payload = payload,
                                PrinterName = printersInCategory.AssignedPrinterDriver.WinHandle
                            }, Request.UserHostAddress);
                        }
                    }

                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay)
                    {
                        new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort).SendCancelation();
                    }

                    if (SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController)
                    {
                        new TcpCustomerDisplay(Request.UserHostAddress.Replace("::1", "localhost"),
                            SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort).SendCancelation();
                    }
                });

                LogModule.SaveLog(new LogEntry()
                {
                    Comment = nameof(LogEntryType.SALES_ORDER),
                    EntryType = "110",
                    OriginalValue = "CANCELLATION",
                    ChangedValue = JsonConvert.SerializeObject(fromJson)
                });

                return Response.AsJson(true);
            });
        }

        /// <summary>
        /// Formats a cart as lines of count, name, price and running total, each field followed by
        /// "@#" and each line ended by CR LF, then appends the character with code point 26.
        /// Example: 2 Cola at FullPrice 3.00 then 1 Tea at 2.50 gives
        /// "2@#Cola@#3.00@#3.00@#\r\n1@#Tea@#2.50@#5.50@#\r\n" plus that character. An empty cart
        /// returns an empty string without it.
        /// </summary>
        private static string DisplayOrderItemsString(List<CompositeOrderItem> shoppingCart)
        {
            if (shoppingCart.Count == 0)
                return string.Empty;

            // totalSum is captured by the lambda and increased inside the interpolation, so each
            // line shows the sum up to and including its item; the "0.00" format uses the current
            // culture's decimal separator.
            float totalSum = 0;
            return shoppingCart.Aggregate("",
                       (current, next) => current + (next.ProductCount + "@#" + next.ProductName + "@#" +
                                                     $"{next.FullPrice:0.00}" + "@#" + $"{totalSum += next.FullPrice:0.00}" +
                                                     "@#\r\n")) +
                   char.ConvertFromUtf32(26);
        }
    }
}
