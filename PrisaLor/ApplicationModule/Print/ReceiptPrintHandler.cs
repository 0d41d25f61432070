/*
 * Prints the receipts for a completed sale. TemplateParser renders each one, and the bytes go
 * through HttpPrint.PrintToHttp to the default printer's WinHandle. The target host is the
 * requesting client's address, or localhost when local printing is set in the config or by the
 * request's "local" query value. The RKSV setting decides which training-mode flag is passed and,
 * for shipments, what is printed. It also opens the drawer for unprinted sales when the drawer
 * hangs on the printer, and swallows every exception.
 */
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Module;
using PrisaLor.Utility;
using LorsaLio.Module;
using LorsaLio.Print;
using IxnoNo;
using IxnoNo.Wrappers;
using System;
using System.Threading.Tasks;

namespace PrisaLor.ApplicationModule.Print
{
    public static class ReceiptPrintHandler
    {
        /// <summary>
        /// This is an extension on RemoteReceiptModule so it can read that module's request query
        /// and client address. It reports no status, because all errors are caught and ignored at
        /// the end.
        /// </summary>
        public static async Task PrintReceiptAsync(this RemoteReceiptModule module, ReceiptWrapper requestObject, Receipt newReceipt, CompositeSession session)
        {
            try
            {
                var localPrint = SessionDispatcher.SharedSession.CurrentConfig.LocalPrint;
                try
                {
                    // Quotes and slashes are stripped before parsing, so a query value like
                    // "\"false\"/" becomes "false"; a missing or non-boolean value ends in the
                    // catch and the config default stays.
                    localPrint = bool.Parse(((string)module.Request.Query.local.Value).Replace("\"", "").Replace("/", ""));
                }
                catch (Exception)
                {
                    //ignore
                }
                // IPv6 loopback "::1" is rewritten to "localhost"; any other client address is
                // used as the print host unless localPrint is true.
                var requestAddress = localPrint ? "localhost" : module.Request.UserHostAddress.Replace("::1", "localhost");
                if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                {
                    // The normal receipt prints only when NoPrint, AllowanceReceipt and
                    // ShipmentReceipt are all false; the allowance and shipment checks below are
                    // separate ifs, so both print when both flags are set.
                    if (!requestObject.NoPrint && !requestObject.AllowanceReceipt && !requestObject.ShipmentReceipt)
                    {
                        // Only the RKSV branch passes the configured training mode; the non-RKSV
                        // branch always passes false.
                        var print = await TemplateParser.SendReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, false, requestObject.QrCode, SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, requestObject.ActiveCustomer);
                        var request = new PrintRequest { Payload = print };
                        // The default printer driver is looked up again for every receipt sent,
                        // rather than once per call.
                        var defaultPrinter = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request.PrinterName = defaultPrinter.WinHandle;
                        HttpPrint.PrintToHttp(request, requestAddress);
                    }
                    if (requestObject.AllowanceReceipt)
                    {
                        var print = await TemplateParser.SendAllowanceReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, requestObject.QrCode, SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, requestObject.ActiveCustomer);
                        var request = new PrintRequest { Payload = print };
                        var defaultPrinter = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request.PrinterName = defaultPrinter.WinHandle;
                        HttpPrint.PrintToHttp(request, requestAddress);
                    }
                    if (requestObject.ShipmentReceipt)
                    {
                        ((PaidOrders)newReceipt).ShippingAdress = requestObject.ShipmentAddress;
                        var print = await TemplateParser.SendShipmentReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, requestObject.QrCode, SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode, requestObject.ActiveCustomer);
                        var request = new PrintRequest { Payload = print };
                        var defaultPrinter = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request.PrinterName = defaultPrinter.WinHandle;
                        HttpPrint.PrintToHttp(request, requestAddress);
                    }

                }
                else
                {
                    if (!requestObject.NoPrint && !requestObject.AllowanceReceipt && !requestObject.ShipmentReceipt)
                    {
                        var print = await TemplateParser.SendReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, false, requestObject.QrCode, false, requestObject.ActiveCustomer);
                        var request = new PrintRequest { Payload = print };
                        var defaultPrinter = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request.PrinterName = defaultPrinter.WinHandle;
                        HttpPrint.PrintToHttp(request, requestAddress);
                    }
                    if (requestObject.AllowanceReceipt)
                    {
                        var print = await TemplateParser.SendAllowanceReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, requestObject.QrCode, false, requestObject.ActiveCustomer);
                        var request = new PrintRequest { Payload = print };
                        var defaultPrinter = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request.PrinterName = defaultPrinter.WinHandle;
                        HttpPrint.PrintToHttp(request, requestAddress);
                    }
                    if (requestObject.ShipmentReceipt)
                    {
                        // Without RKSV a shipment prints two documents: first a normal receipt,
                        // rendered before the shipping address is set, then the shipment receipt
                        // rendered after it.
                        var print = await TemplateParser.SendReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, false, requestObject.QrCode, false, requestObject.ActiveCustomer);
                        ((PaidOrders)newReceipt).ShippingAdress = requestObject.ShipmentAddress;
                        var request = new PrintRequest { Payload = print };
                        var defaultPrinter = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request.PrinterName = defaultPrinter.WinHandle;
                        HttpPrint.PrintToHttp(request, requestAddress);
                        var print2 = await TemplateParser.SendShipmentReceipt(newReceipt, session.ActiveLevelDetail.Name, session.ActiveUser.Name, requestObject.QrCode, false, requestObject.ActiveCustomer);
                        var request2 = new PrintRequest { Payload = print2 };
                        var defaultPrinter2 = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                        request2.PrinterName = defaultPrinter2.WinHandle;
                        HttpPrint.PrintToHttp(request2, requestAddress);
                    }
                }

                //cashdrawer
                if (requestObject.NoPrint && SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort.ToLower().Contains("angeschlossen"))
                {
                    var printDriver = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                    var printData = new System.Collections.Generic.List<byte> { };
                    printData.AddRange(printDriver.InitPrinterCommand);
                    printData.AddRange(printDriver.InitPrinterCommand);
                    printData.AddRange(printDriver.OpenCashDrawerCommand);
                    var printRequest = new PrintRequest { Payload = printData.ToArray(), PrinterName = printDriver.WinHandle };
                    HttpPrint.PrintToHttp(printRequest, requestAddress);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }

    }
}
