/*
 * Serves kitchen display screens over Nancy: the GET routes render three views (standard,
 * persistent, compressed) and return matching view models, each a one-element KdsModel array built
 * with the configured KdsLimit. The view-model routes also overwrite the shared static flag from
 * GenerateRate.CheckKds. The order-processing POST routes act only while that flag is true, so a
 * view-model route must have set it before they do anything. Those routes mark composite order
 * items or sold products as processed, render a kitchen-display-done payload through
 * TemplateParser, and send it back to the requesting host. Some also tell TcpOrdersMonitor when a
 * receipt has no open products left.
 */
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Converter;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using MoreLinq;
using Nancy;
using Nancy.ModelBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PrisaLor.Module
{
    public sealed class KdsModule : NancyModule
    {
        /// <summary>
        /// Static, so one value is shared by every request; it starts false and only the three
        /// view-model routes assign it. The six order-processing routes return false while it is
        /// false, and the delete routes ignore it.
        /// </summary>
        private static bool ArchivActive { get; set; }

        public KdsModule()
        {
            // /KDS and /KdsStandart render the same KdsStandart view.
            Get("/KDS", _ =>
            {
                return View["KdsStandart"];
            });

            Get("/KdsStandart", _ =>
            {
                return View["KdsStandart"];
            });

            Get("/KDSViewModel", _ =>
            {
                // The CheckKds result replaces the shared flag on every view-model load, so any
                // screen reloading can switch processing on or off for all clients.
                ArchivActive = GenerateRate.CheckKds("");
                // The one-argument constructor builds the unfiltered standard model; Nancy
                // negotiates the returned array into the response.
                KdsModel[] model = { new KdsModel(SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                return model;
            });


            Get("/KdsPersistent", _ =>
            {
                return View["KdsPersistent"];
            });

            Get("/KdsPersitentViewModel", _ =>
            {
                ArchivActive = GenerateRate.CheckKds("");
                // The persistent model passes true and -1 as the area; /RequestPersistentByArea
                // falls back to exactly these arguments.
                KdsModel[] model = { new KdsModel(true, -1, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                return model;
            });

            Get("/KdsCompressed", _ =>
            {
                return View["KdsCompressed"];
            });

            Get("/KdsCompressedViewModel", _ =>
            {
                ArchivActive = GenerateRate.CheckKds("");
                // The compressed model adds a second true flag; its area fallback in
                // /RequestCompressedByArea is 0, not -1.
                KdsModel[] model = { new KdsModel(true, true, -1, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                return model;
            });

            Post("/RequestRefreshByArea", _ =>
            {
                try
                {
                    // If binding the posted Area throws, the catch returns the same unfiltered
                    // model as /KDSViewModel, without touching the flag.
                    Area area = this.Bind();
                    KdsModel[] model = { new KdsModel(area.AreaId, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                    return model;
                }
                catch (Exception)
                {
                    KdsModel[] model = { new KdsModel(SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                    return model;
                }
            });

            Post("/RequestPersistentByArea", _ =>
            {
                try
                {
                    Area area = this.Bind();
                    KdsModel[] model = { new KdsModel(true, area.AreaId, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                    return model;
                }
                catch (Exception)
                {
                    KdsModel[] model = { new KdsModel(true, -1, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                    return model;
                }
            });

            Post("/RequestCompressedByArea", _ =>
            {
                // Only AreaId of this Area reaches the model; the fallback's name, mode and device
                // fields are never read here.
                Area area;
                try
                {
                    area = this.Bind();
                }
                catch (Exception)
                {
                    area = new Area
                    {
                        AreaName = "Alle",
                        AreaMode = 0,
                        AreaId = 0,
                        DeviceId = ""
                    };
                }
                KdsModel[] model = { new KdsModel(true, true, area.AreaId, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit) };
                return model;
            });

            Post("/OrderProcessed", async _ =>
            {
                // The disabled case returns a bare false, while success returns
                // Response.AsJson(true).
                if (ArchivActive == false) return false;

                var data = this.Bind<KdsOrder>();
                // The item is flagged and saved before printing, so it stays processed even if
                // rendering or sending the print throws afterwards.
                CompositeOrderItem orderItem = await CompositeOrderItemModule.GetCompositeOrderItemsById(data.OrderId);
                orderItem.IsProcessed = 1;
                await CompositeOrderItemModule.SaveCompositeOrderItem(orderItem);

                // SendKitchenDisplayDone is called with OrderItem lists for composite items and
                // with SoldProduct lists for paid products, so the composite item is converted
                // first.
                var item = new List<OrderItem> { orderItem.ConvertCompositeOrderItemToOrderItem() };

                var printPayload = await TemplateParser.SendKitchenDisplayDone(item, 
                    SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle);

                // The print goes back to the caller's address; the IPv6 loopback "::1" becomes
                // "localhost", so a browser on this machine prints locally.
                BackToSenderModule.PrintBackToSender(Request.UserHostAddress.Replace("::1", "localhost"), printPayload);
                return Response.AsJson(true);
            });

            Post("/PersitentProcessed", async _ =>
            {
                if (ArchivActive == false) return false;

                var data = this.Bind<KdsOrder>();
                
                var soldItem = await PaymentModule.GetSoldProductById(data.OrderId);
                soldItem.IsProcessed = 1;
                // ProcessedTime is stored as milliseconds since the Unix epoch, taken from local
                // DateTime.Now.
                soldItem.ProcessedTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
                await PaymentModule.UpdateSoldProductItem(soldItem);

                var paidOrders = await PaymentModule.GetPaidOrdersByBonNumber(soldItem.ReceiptNumber);

                var printPayload = await TemplateParser.SendKitchenDisplayDone(new List<SoldProduct> { soldItem },
                    SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle);

                // A failed print is swallowed here so the receipt-completion check below still
                // runs.
                try
                {
                    BackToSenderModule.PrintBackToSender(
                        Request.UserHostAddress.Replace("::1", "localhost"), printPayload);
                }
                catch(Exception)
                {
                        
                }
                // The product is read again after the update, and its receipt's products are
                // counted; zero unprocessed products means this was the last open one on the
                // receipt.
                soldItem = await PaymentModule.GetSoldProductById(data.OrderId);
                var soldItems = await PaymentModule.GetSoldProductsByBonNumber(soldItem.ReceiptNumber);
                var count = soldItems.Where(x => x.IsProcessed == 0).Count();
                if (count == 0)
                {

                    // The task is awaited, so the response is sent only after the monitor call
                    // finishes or its exception is swallowed.
                    await new TaskFactory().StartNew(() =>
                    {
                        // Receipts parsing to 3 or more keep at most their last four characters
                        // ("12345" gives "2345", "42" stays "42"); smaller ones are left-padded
                        // with spaces to width 3 ("2" gives "  2").
                        var parsedReceiptNumber = int.Parse(soldItem.ReceiptNumber) >= 3
                            ? soldItem.ReceiptNumber.Substring(Math.Max(0, soldItem.ReceiptNumber.Length - 4))
                            : soldItem.ReceiptNumber.PadLeft(3);
                        try
                        {
                            TcpOrdersMonitor.SendOrderReadyToPreparationList(parsedReceiptNumber);
                        }
                        catch (Exception)
                        {

                        }

                    });
                }

                return Response.AsJson(true);
            });

            Post("/CompressedProcessed", async _ =>
            {
                if (ArchivActive == false) return false;

                var data = this.Bind<KdsOrder>();
                // Paid selects the sold-product path; otherwise the id is treated as a composite
                // order item.
                if (data.Paid)
                {
                    var item = await PaymentModule.GetSoldProductById(data.OrderId);
                    item.IsProcessed = 1;
                    item.ProcessedTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
                    await PaymentModule.UpdateSoldProductItem(item);

                    var paidOrders = await PaymentModule.GetPaidOrdersByBonNumber(item.ReceiptNumber);

                    var printPayload = await TemplateParser.SendKitchenDisplayDone(new List<SoldProduct> { item },
                        SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle);

                    BackToSenderModule.PrintBackToSender(Request.UserHostAddress.Replace("::1", "localhost"),
                        printPayload);
                    return Response.AsJson(true);
                }
                else
                {
                    var item = await CompositeOrderItemModule.GetCompositeOrderItemsById(data.OrderId);
                    item.IsProcessed = 1;
                    await CompositeOrderItemModule.SaveCompositeOrderItem(item);

                    var orderItemList = new List<OrderItem>() { item.ConvertCompositeOrderItemToOrderItem() };
                    var printPayload = await TemplateParser.SendKitchenDisplayDone(orderItemList,
                        SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle);

                    BackToSenderModule.PrintBackToSender(Request.UserHostAddress.Replace("::1", "localhost"),
                        printPayload);
                    return Response.AsJson(true);
                }
            });

            Post("/PersistentTableProcessed", async _ =>
            {
                if (ArchivActive == false) return false;

                var level = this.Bind<KdsLevelDetail>();
                // Only the first bound order's id is used, to find the receipt; every product
                // still open on that receipt is then closed in one pass.
                var soldItem = await PaymentModule.GetSoldProductById(level.Orders.First().OrderId);
                var items = (await PaymentModule.GetSoldProductsByBonNumber(soldItem.ReceiptNumber))
                            .Where(x => x.IsProcessed == 0).ToList();
                foreach (var item in items)
                {
                    item.IsProcessed = 1;
                    item.ProcessedTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
                    await PaymentModule.UpdateSoldProductItem(item);
                    await PaymentModule.GetPaidOrdersByBonNumber(item.ReceiptNumber);
                }

                // If rendering throws, the collector stays empty and an empty payload is still
                // sent below.
                var byteWiseCollector = new List<byte>();
                try
                {
                    byteWiseCollector.AddRange(await TemplateParser.SendKitchenDisplayDone(items,
                        SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle));
                }
                catch (Exception)
                {
                }
                // Fire-and-forget: the result is discarded, so the response returns before the
                // print and the monitor notification run.
                _ = new TaskFactory().StartNew(() =>
                {
                    try
                    {
                        BackToSenderModule.PrintBackToSender(Request.UserHostAddress.Replace("::1", "localhost"),
                        byteWiseCollector.ToArray());
                    }
                    catch (Exception)
                    {
                    }
                    // Same receipt formatting as /PersitentProcessed, but the notification is sent
                    // without counting open items, because all of them were just closed above.
                    var parsedReceiptNumber = int.Parse(soldItem.ReceiptNumber) >= 3
                            ? soldItem.ReceiptNumber.Substring(Math.Max(0, soldItem.ReceiptNumber.Length - 4))
                            : soldItem.ReceiptNumber.PadLeft(3);
                    try
                    {
                        TcpOrdersMonitor.SendOrderReadyToPreparationList(parsedReceiptNumber);
                    }catch(Exception)
                    {

                    }
                });
                return Response.AsJson(true);
            });

            Post("/LevelDetailProcessed", async _ =>
            {
                if (ArchivActive == false) return false;

                var data = this.Bind<KdsLevelDetail>();
                // Only open items with IsSaldo set are closed. Each item's payload is appended so
                // a single combined print is sent; with no matching items an empty array is still
                // sent.
                var openItems = (await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(data.LevelDetailId))
                                .Where(x => x.IsProcessed == 0 && x.IsSaldo).ToList();

                var byteWiseCollector = new List<byte>();
                foreach (var item in openItems)
                {
                    item.IsProcessed = 1;
                    await CompositeOrderItemModule.SaveCompositeOrderItem(item);
                    var list = new List<OrderItem> { item.ConvertCompositeOrderItemToOrderItem() };
                    byteWiseCollector.AddRange(await TemplateParser.SendKitchenDisplayDone(list,
                        SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle));
                }
                BackToSenderModule.PrintBackToSender(Request.UserHostAddress.Replace("::1", "localhost"),
                        byteWiseCollector.ToArray());
                return Response.AsJson(true);
            });

            Post("/CompressedDetailProcessed", async _ =>
            {
                if (ArchivActive == false) return false;

                var data = this.Bind<KdsLevelDetail>();
                // Same composite-item pass as /LevelDetailProcessed; the sold products for the
                // first order's receipt are then closed too.
                var openItems = (await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(data.LevelDetailId))
                                .Where(x => x.IsProcessed == 0 && x.IsSaldo).ToList();

                var byteWiseCollector = new List<byte>();
                foreach (var item in openItems)
                {
                    item.IsProcessed = 1;
                    await CompositeOrderItemModule.SaveCompositeOrderItem(item);
                    var list = new List<OrderItem> { item.ConvertCompositeOrderItemToOrderItem() };
                    byteWiseCollector.AddRange(await TemplateParser.SendKitchenDisplayDone(list,
                        SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle));
                }

                var soldItem = await PaymentModule.GetSoldProductById(data.Orders.First().OrderId);
                var allItems = await PaymentModule.GetAllSoldProducts();

                // This scans every sold product and filters by the receipt in memory, instead of
                // querying by receipt as /PersistentTableProcessed does.
                var itemize = allItems.Where(x => x.IsProcessed == 0 && x.ReceiptNumber == soldItem.ReceiptNumber).ToList();
                foreach (var item in itemize)
                {
                    item.IsProcessed = 1;
                    item.ProcessedTime = DateUtility.ToMillisecondEpoch(DateTime.Now);
                    await PaymentModule.UpdateSoldProductItem(item);
                    await PaymentModule.GetPaidOrdersByBonNumber(item.ReceiptNumber);
                }

                // The sold-product payload goes after the composite payloads, so everything prints
                // in one send.
                byteWiseCollector.AddRange(await TemplateParser.SendKitchenDisplayDone(itemize,
                        SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle));
                BackToSenderModule.PrintBackToSender(Request.UserHostAddress.Replace("::1", "localhost"),
                        byteWiseCollector.ToArray());
                return Response.AsJson(true);
            });

            Post("/DeleteAllProcessed", async _ =>
            {
                // The delete routes are not gated by the flag and always return a plain true once
                // the awaited call completes.
                await LorsaLio.Module.KdsModule.DeleteAllProcessedKdsOrder();
                return true;
            });

            Post("/DeleteOneProcessed", async _ =>
            {
                var processedKdsOrder = this.Bind<ProcessedKdsOrder>();
                await LorsaLio.Module.KdsModule.DeleteProcessedKdsOrder(processedKdsOrder);
                return true;
            });

            Post("/DeleteAllOrders", async _ =>
            {
                // Not gated by the flag; it returns true after the awaited call completes.
                await PaymentModule.SetAllSoldProductProcessedNow();
                return true;
            });
        }        
    }
}
