/*
 * Exposes two GET endpoints that fetch all printer drivers and all printers-in-categories records
 * from their modules and return each list serialized as JSON.
 */
using IxnoNo;
using Nancy;
using LorsaLio.Module;

namespace PrisaLor.Module
{
    public sealed class PrinterDriverRestModule : NancyModule
    {
        public PrinterDriverRestModule()
        {
            Get<Response>("/GetPrinterDrivers",
                async _ =>
                    Response.AsJson(await PrinterDriversModule.GetAllPrinterDrivers()));
            
            Get<Response>("/GetPrintersInCategories",
                async _ =>
                    Response.AsJson(await PrintersInCategoryModule.GetAllPrintersInCategories()));
        }
    }
}
