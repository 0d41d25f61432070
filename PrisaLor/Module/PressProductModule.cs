/*
 * Serves the press-product pages and their JSON endpoints. The two page routes render their view
 * only when the "me" query value matches an entry in SessionDispatcher.Sessions; the other routes
 * seed, read, save or delete barcode formats and answer with the refreshed list. ReportDataCreator
 * builds a single-element report array from the shared company config and the products sold in
 * category -97, summed per product line and per tax rate. The report routes call it either without
 * dates or with millisecond epochs parsed from a bound date range.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PrisaLor.Model;
using IxnoNo;
using IxnoNo.Wrappers;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Module;
using LorsaLio.Utility;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class PressProductModule : NancyModule
    {
        public PressProductModule()
        {
            Get("/PressReportPage", _ =>
            {
                // Quote and slash characters are stripped first, so an id sent as "\"abc\"/" still
                // compares equal to a stored SessionId of abc.
                string sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // An unknown session id gets a bare 400 response instead of the view.
                if (SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) == null)
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                
                return View["PressReportPage"];
                
            });
            
            
            // Called with no dates, so ReportDataCreator takes its all-sales path rather than a
            // date range.
            Get<Response>("/PressReportVm", async _ => Response.AsJson(await ReportDataCreator()));
            Post<Response>("/PressReportDateLookup", async _ =>
            {
                // ReportDataCreator emits ReturnStartDate and ReturnEndDate in the sortable "s"
                // form, which DateTime.Parse reads back here before conversion to millisecond
                // epochs.
                var lookup = this.Bind<PressReportModel>();
                return 
                    Response.AsJson(await ReportDataCreator(DateUtility.ToMillisecondEpoch(DateTime.Parse(lookup.ReturnStartDate)),
                        DateUtility.ToMillisecondEpoch(DateTime.Parse(lookup.ReturnEndDate))));
            });
            
            Get("/PressProducts", _ =>
            {
                string sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                if (SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) == null)
                    return new Response
                    {
                        StatusCode = HttpStatusCode.BadRequest
                    };
                
                return View["PressProducts"];
                
            });
            Get<Response>("/PressVm", async _ =>
            {
                try
                {
                    // An empty format list triggers seeding through FillPressProducts, and a
                    // failed lookup seeds as well; the list is then read again for the response.
                    if ((await BarcodeFormatModule.GetAllBarcodeFormats()).Count == 0)
                    {
                        SettingsDbAdapter.FillPressProducts();
                    }
                }
                catch (Exception)
                {
                    SettingsDbAdapter.FillPressProducts();
                }

                return 
                    Response.AsJson(await BarcodeFormatModule.GetAllBarcodeFormats());
            });
            Get<System.Collections.Generic.List<BarcodeFormat>>("/getBarcodeFormats", async _ => await BarcodeFormatModule.GetAllBarcodeFormats());

            // Tax rates come from the shared session's in-memory list, not from a fresh database
            // read.
            Get<Tax[]>("/AvailableTaxes", _ => SessionDispatcher.SharedSession
                .TaxRates.ToArray());

            Post<Response>("/SavePressProduct", async _ =>
            {
                BarcodeFormat barcode = this.Bind<BarcodeFormat>();
                // An Id of 0 marks a format that has not been stored yet, so it is inserted; any
                // other Id updates the existing row.
                if (barcode.Id == 0)
                {
                    // The stored tax percentage is copied from the tax looked up by
                    // BarcodeFormatTaxId, so it reflects that tax's value at save time.
                    barcode.BarcodeFormatTax = (await TaxesModule.GetTaxById(barcode.BarcodeFormatTaxId)).TaxValue;
                    await new BarcodeFormatDbAdapter(Constants.MySqlConnection).InsertBarcodeFormat(barcode);
                    // The new row's id is taken as the last element of the full list, which relies
                    // on that list placing the newest insert last.
                    int lastId = (await BarcodeFormatModule.GetAllBarcodeFormats()).Last().Id;
                    // Each new format gets a default price field covering positions 9 to 12 of the
                    // barcode.
                    await new BarcodeFormatFieldsDbAdapter(Constants.MySqlConnection).InsertBarcodeFormatField(
                        new BarcodeFormatField()
                        {
                            BarcodeFormatId = lastId,
                            BarcodeFormatFieldStart = 9,
                            BarcodeFormatFieldStop = 12,
                            BarcodeFormatFieldTyp = BarcodeFormat.FieldTypePrice
                        });
                }
                else
                {
                    barcode.BarcodeFormatTax = (await TaxesModule.GetTaxById(barcode.BarcodeFormatTaxId)).TaxValue;
                    await new BarcodeFormatDbAdapter(Constants.MySqlConnection).UpdateBarcodeFormat(barcode);
                }
                

                return Response.AsJson((await BarcodeFormatModule.GetAllBarcodeFormats()).ToArray());
            }); 
            
            Post<Response>("/DeletePressProduct", async _ =>
            {
                BarcodeFormat barcode = this.Bind<BarcodeFormat>();
                // The format row and its field rows are deleted with the same bound object, format
                // first.
                await new BarcodeFormatDbAdapter(Constants.MySqlConnection).DeleteBarcodeFormat(barcode);
                await new BarcodeFormatFieldsDbAdapter(Constants.MySqlConnection).DeleteBarcodeFormatField(barcode);
                

                return Response.AsJson((await BarcodeFormatModule.GetAllBarcodeFormats()).ToArray());
            });
        }

        /// <summary>
        /// A startDate or endDate of 0 means no range: every sold product in category -97 is used.
        /// </summary>
        public static async Task<PressReportModel[]> ReportDataCreator(long startDate = 0, long endDate = 0)
        {
            PressReportModel pressReportModel = new PressReportModel();
            pressReportModel.CompanyCity = SessionDispatcher.SharedSession.CurrentConfig.CompanyCity;
            pressReportModel.CompanyAdress = SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress;
            pressReportModel.CompanyEmail = SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail;
            pressReportModel.CompanyName = SessionDispatcher.SharedSession.CurrentConfig.CompanyName;
            pressReportModel.CompanyOwner = SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner;
            pressReportModel.CompanyPhone = SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone;
            pressReportModel.CompanyTurnTaxId = SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId;
            pressReportModel.CompanyZip = SessionDispatcher.SharedSession.CurrentConfig.CompanyZip;
            
            // When either bound is 0, products come straight from the category query; otherwise
            // all sales in the range are fetched and filtered to category -97 here.
            var soldProducts = startDate == 0 || endDate == 0
                ? await PaymentModule.GetSoldProductsByCategoryId(-97)
                : (await PaymentModule.GetAllSoldProductsFromDates(startDate, endDate))
                .Where(a => a.CategoryId == -97).ToList();
            
            // With no sales the four date strings are left unset on the model.
            if (soldProducts.Count != 0)
            {
                // Start and end come from the first and last list elements, so they assume the
                // sold products are ordered by Date.
                pressReportModel.EndDate = DateUtility.FromMillisecondEpoch(new DateTime(), soldProducts.Last().Date).ToString(CultureInfo.InvariantCulture);
                pressReportModel.StartDate = DateUtility.FromMillisecondEpoch(new DateTime(), soldProducts.First().Date).ToString(CultureInfo.InvariantCulture);
                pressReportModel.ReturnEndDate = $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProducts.Last().Date):s}";
                pressReportModel.ReturnStartDate = $"{DateUtility.FromMillisecondEpoch(new DateTime(), soldProducts.First().Date):s}";
            }
            
            // The key includes price, tax and name as well as PLU, so the same PLU sold at two
            // prices yields two lines. TaxTotal is the amount with the tax share removed: with Sum
            // 119 and Tax 19, 119 / 119 * 100 = 100.
            var products = soldProducts
                .GroupBy(item => (item.Plu, item.Price, item.Tax, item.Name))
                .Select(relation => new
                    {
                        ProductSum = relation.Sum(a => a.Count) * relation.Key.Price,
                        ProductCount = relation.Sum(a => a.Count),
                        ProductName = relation.Key.Name,
                        ProductPlu = relation.Key.Plu,
                        ProductTax = relation.Key.Tax,
                    })
                .Select(product => new
                {
                    product,
                    taxMultiplier = product.ProductTax + 100
                })
                .Select(a => new PressReportEntry()
                {
                    Name = a.product.ProductName + " x " + a.product.ProductCount,
                    Sum = a.product.ProductSum,
                    Tax = a.product.ProductTax,
                    TaxTotal = Math.Round((a.product.ProductSum / a.taxMultiplier) * 100, 2),
                    Barcode = a.product.ProductPlu
                }).ToList();
            // Lines are ordered by barcode, and lines sharing a barcode list the larger Sum first.
            pressReportModel.SingleEntries = products.OrderBy(x => x.Barcode).ThenByDescending(y => y.Sum).ToArray();
            // Per tax rate, Sum adds Count * Price over every sold item at that rate, and TaxTotal
            // removes the tax share in the same way as for single lines.
            var taxEntries = soldProducts
                .GroupBy(item => item.Tax)
                .Select(relation => new
                    {
                        ProductSum = relation.Sum(a => a.Count * a.Price),
                        ProductTax = relation.Key
                    })
                .Select(product => new
                {
                    product,
                    taxMultiplier = product.ProductTax + 100
                })
                .Select(a => new PressReportEntry()
                {
                    Sum = a.product.ProductSum,
                    Tax = a.product.ProductTax,
                    TaxTotal = Math.Round((a.product.ProductSum / a.taxMultiplier) * 100, 2)
                }).ToList();
            pressReportModel.AggregatedByTax = taxEntries.OrderBy(x => x.Tax).ThenByDescending(y => y.Sum).ToArray();

            // The report is returned as a one-element array.
            return new[] {pressReportModel};
        }
    }
}
