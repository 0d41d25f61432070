/*
 * Imports products from CSV in two steps. /CsvToProductRows saves the single uploaded file under
 * the user's Personal folder and returns its lines parsed into generic rows. The client then posts
 * those rows back to /RowCollectionToProducts along with per-position column names and a target
 * category. That route names each cell, converts the rows to products and saves each one. It adds
 * the stored copy to the shared session's product list, records its barcode, and returns the rows
 * that failed conversion as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrisaLor.ApplicationModule.Import;
using PrisaLor.Containers;
using PrisaLor.Model;
using IxnoNo;
using IxnoNo.Utility;
using LorsaLio;
using LorsaLio.Data.DbAdapter;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;

namespace PrisaLor.Module
{
    /// <summary>
    /// Body bound by /RowCollectionToProducts; the column option at index d names cell d of every
    /// row.
    /// </summary>
    public class ImportContainer
    {
        public List<ImportColumn> ColumnOptions { get; set; }
        public List<ImportRow> Rows { get; set; }

        public Category SelectedCategory { get; set; }
    }

    public sealed class ImportModule : NancyModule
    {
        /// <summary>
        /// Constructor of the ImportModule
        /// </summary>
        public ImportModule()
        {
            /// <summary>
            /// Parse an uploaded CSV File into genereic rows
            /// </summary>
            Post("/CsvToProductRows", parameter =>
            {
                // Only the first character is used as the separator, so ";" gives ';', and a blank
                // value falls back to a space.
                var separator = ((string)Request.Query.separator.Value)
                    .Replace("\"", "")
                    .Replace("/", "");

                // Single throws unless exactly one file was uploaded.
                var requestStream = Request.Files.Single();
                var downloadGuid = $"ProductImport{DateUtility.ToMillisecondEpoch(DateTime.Now)}.csv";
                // The BlitzKasseDownloads folder must already exist, because File.OpenWrite does
                // not create directories.
                var path = $"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}{Path.DirectorySeparatorChar.ToString()}BlitzKasseDownloads{Path.DirectorySeparatorChar.ToString()}{downloadGuid}";

                using (FileStream fs = File.OpenWrite(path))
                {
                    requestStream.Value.CopyTo(fs);
                }
                
                return ParseImport.CreateRowCollection(File.ReadAllLines(path), string.IsNullOrWhiteSpace(separator) ? ' ' : separator[0]);
            });
            
            /// <summary>
            /// Convert a generic row collection to products
            /// </summary>
            Post("/RowCollectionToProducts", async parameter =>
            {
                var bind = this.Bind<ImportContainer>();

                var rows = bind.Rows;

                List<ImportRow> faultLine = new List<ImportRow>();

                foreach (var row in rows)
                {
                    // A row with fewer cells than column options throws on the extra indexes, and
                    // the empty catch ignores that and moves on to the next column.
                    for (int d = 0; d < bind.ColumnOptions.Count; d++)
                    {
                        try
                        {
                            row.Data[d].Name = bind.ColumnOptions[d].Name;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                
                // Rows that cannot be converted are added to faultLine, which becomes the route's
                // result.
                var products = ParseImport.ToObject<IxnoNo.Wrappers.WrappedProduct>(rows, ref faultLine);

                foreach (var product in products)
                {
                    try
                    {
                        // Any exception in this block, such as a null SelectedCategory or a failed
                        // save, skips only the current product and is not reported in the result.
                        product.CategoryId = bind.SelectedCategory.Id;

                        try
                        {
                            // The tax rate is matched by exact value. Without a match, First
                            // throws and tax id 1 is used.
                            product.TaxId = SessionDispatcher.SharedSession.TaxRates.First(x => x.TaxValue == product.Tax).Id;
                        }
                        catch (Exception)
                        {
                            product.TaxId = 1;
                        }
                        
                        
                        if (await LorsaLio.Module.ProductsModule.SaveProduct(product))
                        {
                            // The stored product is read back so that its server Id can key the
                            // barcode row.
                            var serverProduct = await LorsaLio.Module.ProductsModule.GetLastCreatedProduct();
                            
                            SessionDispatcher.SharedSession.Products.Add(serverProduct);
                            
                            await new BarcodeDbAdapter(Constants.MySqlConnection).InsertBarcode(serverProduct.Id, product.ProductBarcode);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                
                return Response.AsJson(faultLine.ToArray());
            });

            Get("/ImportExport", parameter =>
            {
                return View["ImportExport"];
            });
            
            Get("/ImportExportExtern", parameter =>
            {
                return View["ImportExportExtern"];
            });
        }
    }
}
