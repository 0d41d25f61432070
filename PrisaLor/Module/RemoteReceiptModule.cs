/*
 * Handles a POST of a remote order by building, fiscalising, storing and printing a receipt. The
 * body is deserialized into a wrapper with the order and its products, which then passes in turn
 * through numbering, fiscal handling, receipt creation, insert, stock decrement and printing; the
 * shared session's configuration decides whether a missing signature halts it.
 */
namespace PrisaLor.Module
{
    using System.Collections.Concurrent;
    using PrisaLor.ApplicationModule.Fiscalisation;
    using PrisaLor.ApplicationModule.Print;
    using PrisaLor.Model;
    using PrisaLor.Utility;
    using LorsaLio.Module;
    using IxnoNo;
    using IxnoNo.Extensions;
    using IxnoNo.Wrappers;
    using Microsoft.AspNet.SignalR;
    using Nancy;
    using Nancy.ModelBinding;

    public sealed class RemoteReceiptModule : NancyModule
    {
        public RemoteReceiptModule()
        {
            this.Post("/ExecuteRemoteReceipt", async param =>
            {
                var requestObject = RequestSerializer.DeserializeStream<ReceiptWrapper>(this.Request.Body);
                var session = SessionDispatcher.GetSession(this);
                if (session == null)
                {
                    return new Response().StatusCode = HttpStatusCode.BadRequest;
                }

                // An empty product list gets an empty receipt before numbering or fiscal handling
                // runs.
                if (requestObject.OrderProducts.Count == 0)
                {
                    return this.Response
                        .AsJson(new Receipt(), HttpStatusCode.OK);
                }

                requestObject.Order.ReceiptNumber = await ReceiptModule.GetNextReceiptNumber();
                requestObject.EnumerateOrders();
                await Checkup.HandleFiscalAsync(requestObject, session, "127.0.0.1");

                // With TSE initialized, a blank signature or the failure marker means the order
                // was not signed, so the client gets a receipt carrying only the marker and
                // nothing is stored or printed.
                if (SessionDispatcher.SharedSession.CurrentConfig.TseInitialized == true && (string.IsNullOrWhiteSpace(requestObject.Order.ReceiptsSignature) || requestObject.Order.ReceiptsSignature == "TSE ConnectionFailed"))
                {
                    return this.Response
                        .AsJson(new Receipt{ReceiptsSignature = "TSE ConnectionFailed"}, HttpStatusCode.OK);
                }

                var receipt = await ReceiptModule.MakeNewReceipt(requestObject.Order, requestObject.OrderProducts);
                var success = await ReceiptModule.InsertReceipt(receipt);
                // A failed insert throws, so stock is not decremented and nothing is printed.
                if (!success)
                {
                    throw new System.Exception();
                }

                await PaymentModule.DecrementSoldProductsConsisted(requestObject.OrderProducts);
                await this.PrintReceiptAsync(requestObject, receipt, session);

                return false;
            });
        }
    }
}
