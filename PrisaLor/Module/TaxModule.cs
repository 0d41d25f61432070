/*
 * Serves tax rates from the shared session and saves edited rates. A save writes each tax, reloads
 * all taxes from the store, passes each rate's Id and value to ProductsModule.UpdateTaxRates, then
 * reloads the products, so both cached lists match the store.
 */
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using System.Collections.Generic;
using System.Linq;

namespace PrisaLor.Module
{
    public sealed class TaxModule : NancyModule
    {
        public TaxModule()
        {
            Get("/GetTaxes", _ => Response.AsJson(SessionDispatcher.SharedSession.TaxRates));
            Get("/GetTaxById/", async _ =>
            {
                var taxId = ((string)Request.Query.taxId.Value).Replace("\"", "").Replace("/", "");
                // int.Parse throws on a non-numeric id, and First throws when no cached rate has
                // that Id.
                return Response.AsJson(SessionDispatcher.SharedSession.TaxRates.First(x => x.Id == int.Parse(taxId)));
            });
            Post("/SaveTaxRates", async param =>
            {
                var receivedTaxes = this.Bind<List<Tax>>();
                foreach (var tax in receivedTaxes) { await TaxesModule.SaveTax(tax); }
                SessionDispatcher.SharedSession.TaxRates = await TaxesModule.GetAllTaxes();
                foreach (var tax in SessionDispatcher.SharedSession.TaxRates) { await ProductsModule.UpdateTaxRates(tax.Id, tax.TaxValue); }
                SessionDispatcher.SharedSession.Products = ProductsModule.GetAllProducts().Result;
                return Response.AsJson(SessionDispatcher.SharedSession.TaxRates);
            });
        }
    }
}
