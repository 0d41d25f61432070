using System.Linq;
using System.Threading.Tasks;
using IxnoNo;
using LorsaLio.Export.Dsfinvk;
using LorsaLio.Module;
using LorsaLio.Print;
using Nancy;
using Nancy.ModelBinding;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;

namespace PrisaLor.Module
{
    /// <summary>
    /// Artikel, Verkettungen, Happy Hours, Mindestbestand und Fiskalexport für die Kassen (HttpDataService der Express-Kasse)
    /// </summary>
    public sealed class ProductRestModule : NancyModule
    {
        public ProductRestModule()
        {
            Get<Response>("/GetProducts", async _ => Response.AsJson(await ProductsModule.GetAllProducts()));

            Post<Response>("/GetProductsByPlu", async _ =>
                Response.AsJson(await ProductsModule.GetProductsByPlu(this.Bind<string>())));

            Post<Response>("/GetProductsByBarcode", async _ =>
                Response.AsJson(await ProductsModule.GetProductsByBarcode(this.Bind<string>())));

            Post<Response>("/GetProductById", async _ =>
                Response.AsJson(await ProductsModule.GetProductById(this.Bind<int>())));

            Get<Response>("/BarcodeByProduct", async _ =>
                Response.AsJson(await ProductsModule.GetBarcodeByProduct(new Product { Id = (int)Request.Query.productId })));

            Get<Response>("/GetProductChains", async _ => Response.AsJson(await ChainProductModule.GetAllChainedProducts()));

            Get<Response>("/GetHappyHours", async _ => Response.AsJson(await HappyHoursModule.GetAllHappyHours()));

            // Artikel, deren Bestand die Warnschwelle (MESSAGE_BY_PRODUCT_CONSISTED_LITTLE_AS) erreicht, auf den Standarddrucker
            Get<Response>("/PrintLowStockItems", async _ =>
            {
                var limit = SessionDispatcher.SharedSession.CurrentConfig.MessageByProductConsistedLittleAs;
                var lines = (await ProductsModule.GetAllProducts())
                    .Where(x => x.ProductConsisted <= limit)
                    .Select(x => x.Plu + " " + x.Name + ": " + x.ProductConsisted + "<br>")
                    .ToList();
                if (!lines.Any())
                    return Response.AsJson(false);
                lines.Insert(0, "Mindestbestand " + limit + "<br>");
                var driver = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                var request = new PrintRequest { PrinterName = driver.WinHandle, Payload = TemplateParser.GetRawPrint(lines, driver) };
                return Response.AsJson(request.PrintToHttp(Request.UserHostAddress));
            });

            // DSFinV-K-Export: schreibt BlitzKasseDownloads/DSFINVK.zip, die Kasse lädt ihn über /user/downloads/DSFINVK.zip
            Post<Response>("/DownloadFiscalReport", async _ =>
                Response.AsJson(await Task.Run(() => new CreateExport().FullAsync())));
        }
    }
}
