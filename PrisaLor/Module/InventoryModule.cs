/*
 * Registers the Nancy HTTP routes behind the office inventory screen. These cover the inventory
 * page and its view model, kitchen images, saving and deleting products, product chains (sets),
 * printer links for categories, areas, and the printer assigned to a category. Most write routes
 * bind the request body, persist it through static modules such as ProductsModule,
 * ChainProductModule, AreasModule and PrintersInCategoryModule, and then refresh the matching
 * cache on SessionDispatcher.SharedSession so later requests see the change. They then write a
 * LogEntry through LogModule and answer with a freshly built InventoryModel or the chain's product
 * list. Only /Inventory looks up a session; the image routes only require the me query value to
 * parse as an integer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PrisaLor.Model;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Module;
using IxnoNo;
using IxnoNo.Wrappers;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class InventoryModule : NancyModule
    {
        /// <summary>
        /// Nancy routes are declared in the module constructor, so every handler below is
        /// registered once, when Nancy creates the module.
        /// </summary>
        public InventoryModule()
        {
            Get("/Inventory", _ =>
            {
                // The me query value arrives wrapped in quotes or with slashes, so both are
                // stripped before matching, e.g. "\"42\"/" becomes 42.
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                // The Any() check returns null at once for an empty session list; otherwise
                // FirstOrDefault still yields null when no session carries this id.
                var currentSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // Answers 400 when no session matches or when the session user's Settings entry at
                // index 4 is false.
                if (currentSession == null || !currentSession.SessionUser.Settings[4])
                {
                    return new Response {StatusCode = HttpStatusCode.BadRequest};
                }

                // The edition string is lowered before the Contains test, so the marker matches in
                // any letter case and selects the alternate view.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.ToLower().Contains("handelj"))
                {
                    return View["InventoryJRetail"];
                }
                else
                {
                    return View["Inventory"];
                }
            });

            Get<InventoryModel[]>("/InventoryVm", _ =>
            {
                try
                {
                    // Builds one InventoryModel and wraps it in a one-element array, the same
                    // shape the other routes return.
                    return new[] {new InventoryModel()};
                }
                catch (Exception e)
                {
                    // Any exception thrown while building the model is written to the console, and
                    // the route then falls through to return null.
                    Console.Write(e.ToString());
                }

                return null;
            });

            // The async lambda contains no await, so the upload runs synchronously on the request.
            Post<HttpStatusCode>("/UploadKitchenImage", async _ =>
            {
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // A cleaned me value that does not parse as an int gets 400 before any file is
                // read or written.
                if (!int.TryParse(sessionId, out int _))
                {
                    return HttpStatusCode.BadRequest;
                }
                // Single() throws unless the request carries exactly one file.
                var forUpload = Request.Files.Single();
                // The file name is built from the session id, e.g. id 42 gives KitchenImage42.bmp
                // inside the FenviZaImages folder under the user's personal folder.
                var imageName = "KitchenImage" +sessionId+".bmp";
                var imagePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar
                                                                                            +"FenviZaImages"+ Path.DirectorySeparatorChar + imageName;

                // The upload is decoded by System.Drawing from whatever image format it is in and
                // written back out as BMP.
                Image.FromStream(forUpload.Value)
                    .Save(imagePath, ImageFormat.Bmp);

                return HttpStatusCode.OK;
            });

            Post<HttpStatusCode>("/DeleteKitchenImage", async _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                // Uses the same int check as the upload, so both routes accept the same ids and
                // resolve to the same file path.
                if (!int.TryParse(sessionId, out int _))
                {
                    return HttpStatusCode.BadRequest;
                }
            
                var imageName = "KitchenImage" + sessionId + ".bmp";
                var imagePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar
                                                                                            + "FenviZaImages" + Path.DirectorySeparatorChar + imageName;

                // File.Delete does not throw when the file is absent, so deleting an image that
                // was never uploaded still returns 200.
                File.Delete(imagePath);

                return HttpStatusCode.OK;
            });

            Post<Response>("/SaveProduct", async _ =>
            {
                // Binds the posted form or JSON onto a WrappedProduct; a ProductId of 0 marks a
                // new product and any other value marks an edit.
                var wrappedProduct = this.Bind<WrappedProduct>();

                // A tax id of 0 means no tax was picked, so the first tax of a fresh
                // InventoryModel is used; First throws if that model has no taxes.
                if (wrappedProduct.ProductTaxId == 0)
                {
                    wrappedProduct.ProductTaxId = new InventoryModel().Taxes.First().Id;
                    wrappedProduct.ProductTax = new InventoryModel().Taxes.First().TaxValue;
                }

                // Maps the wrapped product onto the stored Product. Tax is read from the tax
                // record for TaxId rather than taken from the request, so it always matches the
                // chosen tax id.
                var newProduct = new Product
                {
                    Name = wrappedProduct.ProductName,
                    CategoryId = wrappedProduct.ProductCategoryId,
                    ProductColor = wrappedProduct.ProductColor,
                    HappyHourPrice = wrappedProduct.ProductHappyHourPrice,
                    Id = wrappedProduct.ProductId,
                    KitchenName = "",
                    MaxDiscount = wrappedProduct.ProductHappyHourPrice,
                    Price = wrappedProduct.ProductPrice,
                    Plu = wrappedProduct.ProductPlu,
                    ProductConsisted = wrappedProduct.ProductInventoryCount,
                    SortId = wrappedProduct.ProductSortId,
                    StaticTax = wrappedProduct.StaticTax,
                    WithSupplement = wrappedProduct.WithSupplement,
                    TaxId = wrappedProduct.ProductTaxId,
                    Tax = (await TaxesModule.GetTaxById(wrappedProduct.ProductTaxId)).TaxValue,
                    IsHoldingSet = wrappedProduct.IsHoldingSet,
                    HasVariablePrice = wrappedProduct.HasVariablePrice
                };

                // Saves the product first; the barcode and cache steps below assume the row
                // exists, and for a new product they need the id it was given.
                await ProductsModule.SaveProduct(newProduct);

                if (wrappedProduct.ProductId != 0)
                {
                    // Removes this barcode from whichever product currently holds it, so the code
                    // is not left attached to two products.
                    if (!string.IsNullOrWhiteSpace(wrappedProduct.ProductBarcode))
                    {
                        await new BarcodeDbAdapter(Constants.MySqlConnection)
                            .DeleteBarcodeByCoded(wrappedProduct.ProductBarcode);
                    }

                    // Replaces the cached product at its existing index; First throws if the cache
                    // has no product with this id.
                    SessionDispatcher.SharedSession.Products[SessionDispatcher.SharedSession.Products.IndexOf(
                        SessionDispatcher.SharedSession.Products.First(
                            x => x.Id == newProduct.Id))] = newProduct; //edit existing product
                    // Clears all barcodes of this product and then inserts the posted one, so the
                    // product ends with the single barcode from the request.
                    await new BarcodeDbAdapter(Constants.MySqlConnection).DeleteBarcodeByProductId(
                        wrappedProduct.ProductId);
                    await new BarcodeDbAdapter(Constants.MySqlConnection).InsertBarcode(wrappedProduct.ProductId,
                        wrappedProduct.ProductBarcode);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(wrappedProduct.ProductBarcode))
                    {
                        await new BarcodeDbAdapter(Constants.MySqlConnection)
                            .DeleteBarcodeByCoded(wrappedProduct.ProductBarcode);
                    }

                    // The Product passed to SaveProduct had Id 0, so the new id is read back from
                    // the most recently created product.
                    var createdProduct = await ProductsModule.GetLastCreatedProduct();
                    var lastProductId = createdProduct.Id;
                    // The record fetched from storage, not the local newProduct, is added to the
                    // cache so the cached copy carries its real id.
                    SessionDispatcher.SharedSession.Products.Add(createdProduct); //add new product
                    await new BarcodeDbAdapter(Constants.MySqlConnection).DeleteBarcodeByProductId(lastProductId);
                    await new BarcodeDbAdapter(Constants.MySqlConnection).InsertBarcode(lastProductId,
                        wrappedProduct.ProductBarcode);
                }

                // The response model is preselected to the product's category; First throws if the
                // posted category id is not among its categories.
                var inventoryModels = new[] {new InventoryModel()};
                inventoryModels[0].SelectedProductCategorie =
                    inventoryModels[0].Categories.First(x => x.Id == wrappedProduct.ProductCategoryId);
                // New products are logged with entry type 110 and edits with 120; for new products
                // OriginalValue is therefore "0".
                if (wrappedProduct.ProductId == 0)
                {
                    LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_PRODUCTS",
                        EntryType = "110",
                        OriginalValue = wrappedProduct.ProductId.ToString(),
                        ChangedValue = wrappedProduct.ToString()
                    });
                }
                else
                {
                    LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_PRODUCTS",
                        EntryType = "120",
                        OriginalValue = wrappedProduct.ProductId.ToString(),
                        ChangedValue = wrappedProduct.ToString()
                    });
                }

                return Response.AsJson(inventoryModels);
            });

            Post<Response>("/DeleteProduct", async _ =>
            {
                var product = this.Bind<WrappedProduct>();
                // The cached product is removed only when DeleteProduct reports success.
                if (await ProductsModule.DeleteProduct(new Product
                {
                    Name = product.ProductName,
                    CategoryId = product.ProductCategoryId,
                    ProductColor = product.ProductColor,
                    HappyHourPrice = product.ProductHappyHourPrice,
                    Id = product.ProductId,
                    KitchenName = "",
                    MaxDiscount = product.ProductHappyHourPrice,
                    Price = product.ProductPrice,
                    Plu = product.ProductPlu,
                    ProductConsisted = product.ProductInventoryCount,
                    SortId = product.ProductSortId,
                    StaticTax = product.StaticTax,
                    WithSupplement = product.WithSupplement,
                    TaxId = product.ProductTaxId
                }))
                {
                    SessionDispatcher.SharedSession.Products.RemoveAll(x => x.Id == product.ProductId);
                }
                // Barcode rows for the product are deleted whether or not the product delete
                // succeeded.
                await new BarcodeDbAdapter(Constants.MySqlConnection).DeleteBarcodeByProductId(product.ProductId);
                var inventoryModels = new[] {new InventoryModel()};

                // As in SaveProduct, the returned model selects the deleted product's category,
                // and First throws if that category is missing.
                inventoryModels[0].SelectedProductCategorie =
                    inventoryModels[0].Categories.First(x => x.Id == product.ProductCategoryId);

                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_PRODUCTS",
                    EntryType = "130",
                    OriginalValue = product.ProductId.ToString(),
                    ChangedValue = product.ToString()
                });

                return Response.AsJson(inventoryModels);
            });

            Post<Response>("/getProductSet", async _ =>
            {
                var product = this.Bind<WrappedProduct>();

                var toProducts = new List<WrappedProduct>();

                // Lists the products chained under the posted product as master and maps each one
                // back to a WrappedProduct. Barcode and flag fields such as IsHoldingSet are left
                // at their defaults.
                foreach (var p in await ChainProductModule.GetProductsFromMasterId(product.ProductId))
                {
                    toProducts.Add(new WrappedProduct
                    {
                        ProductCategoryId = p.CategoryId,
                        ProductColor = p.ProductColor,
                        ProductHappyHourPrice = p.HappyHourPrice,
                        ProductId = p.Id,
                        ProductName = p.Name,
                        ProductPlu = p.Plu,
                        ProductPrice = p.Price,
                        ProductSortId = p.SortId,
                        ProductTax = p.Tax,
                        ProductTaxId = p.TaxId,
                        StaticTax = p.StaticTax,
                        WithSupplement = p.WithSupplement,
                        ProductInventoryCount = p.ProductConsisted
                    });
                }

                return Response.AsJson(toProducts.ToArray());
            });

            Post<Response>("/addChainProduct", async _ =>
            {
                // Expects an array of at least two products: element 0 is the master and element 1
                // is the product being linked to it. A shorter array throws.
                var widgetVmProducts = this.Bind<WrappedProduct[]>();

                await ChainProductModule.SaveChainedProduct(new ChainedProduct
                {
                    MasterId = widgetVmProducts[0].ProductId,
                    ChainId = widgetVmProducts[1].ProductId
                });

                // Reloads every chain link into the shared cache so it matches storage after the
                // insert.
                SessionDispatcher.SharedSession.LinkedProducts = await ChainProductModule.GetAllChainedProducts();

                var toProducts = new List<WrappedProduct>();

                foreach (var product in await ChainProductModule.GetProductsFromMasterId(widgetVmProducts[0].ProductId))
                {
                    toProducts.Add(new WrappedProduct
                    {
                        ProductCategoryId = product.CategoryId,
                        ProductColor = product.ProductColor,
                        ProductHappyHourPrice = product.HappyHourPrice,
                        ProductId = product.Id,
                        ProductName = product.Name,
                        ProductPlu = product.Plu,
                        ProductPrice = product.Price,
                        ProductSortId = product.SortId,
                        ProductTax = product.Tax,
                        ProductTaxId = product.TaxId,
                        StaticTax = product.StaticTax,
                        WithSupplement = product.WithSupplement,
                        ProductInventoryCount = product.ProductConsisted
                    });
                }

                // The log stores both products' ToString() text, master first and linked product
                // second.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_PRODUCT_CHAIN",
                    EntryType = "110",
                    OriginalValue = widgetVmProducts[0].ToString(),
                    ChangedValue = widgetVmProducts[1].ToString()
                });

                return Response.AsJson(toProducts.ToArray());
            });

            Post<Response>("/removeChainProduct", async _ =>
            {
                var widgetVmProducts = this.Bind<WrappedProduct[]>();

                // Finds the link under the master whose ChainId is the second product and deletes
                // it by link id. First throws when no such link exists.
                await ChainProductModule.DeleteLinkFromChain((await ChainProductModule.GetChainByMasterId(widgetVmProducts[0].ProductId)).First(master => master.ChainId == widgetVmProducts[1].ProductId).Id);

                var toProducts = new List<WrappedProduct>();

                // The cache is reloaded after the delete, and the master's remaining chain is
                // returned in the same shape as /getProductSet.
                SessionDispatcher.SharedSession.LinkedProducts = await ChainProductModule.GetAllChainedProducts();

                foreach (var product in await ChainProductModule.GetProductsFromMasterId(widgetVmProducts[0].ProductId))
                {
                    toProducts.Add(new WrappedProduct
                    {
                        ProductCategoryId = product.CategoryId,
                        ProductColor = product.ProductColor,
                        ProductHappyHourPrice = product.HappyHourPrice,
                        ProductId = product.Id,
                        ProductName = product.Name,
                        ProductPlu = product.Plu,
                        ProductPrice = product.Price,
                        ProductSortId = product.SortId,
                        ProductTax = product.Tax,
                        ProductTaxId = product.TaxId,
                        StaticTax = product.StaticTax,
                        WithSupplement = product.WithSupplement,
                        ProductInventoryCount = product.ProductConsisted
                    });
                }

                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_PRODUCT_CHAIN",
                    EntryType = "130",
                    OriginalValue = widgetVmProducts[0].ToString(),
                    ChangedValue = widgetVmProducts[1].ToString()
                });

                return Response.AsJson(toProducts.ToArray());
            });

            Post<WrappedProduct[]>("/saveProductSet", async _ =>
            {
                // Binds a plain int array in which element 0 is the master id and the rest are the
                // ids to chain to it.
                var productIdSet = this.Bind<int[]>();
                // The master's existing links are deleted first, so the posted set replaces the
                // old chain instead of merging with it.
                await ChainProductModule.DeleteChainsFromProduct(productIdSet[0]);

                //previous chains were deleted
                var productsToChain = productIdSet.ToList();
                // GetRange skips the master, e.g. [5, 8, 9] chains 8 and 9 under master 5. Posting
                // only [5] gives an empty range, which leaves the master with no links. Each link
                // produced by SaveChain is saved one at a time.
                foreach (var link in ChainProductModule.SaveChain(productsToChain.GetRange(1, productsToChain.Count - 1),
                    productsToChain[0]))
                    await ChainProductModule.SaveChainedProduct(link);

                // Refreshes the shared chain cache once all new links are stored.
                SessionDispatcher.SharedSession.LinkedProducts = await ChainProductModule.GetAllChainedProducts();

                var toProducts = new List<WrappedProduct>();

                foreach (var product in await ChainProductModule.GetProductsFromMasterId(productIdSet[0]))
                {
                    toProducts.Add(new WrappedProduct
                    {
                        ProductCategoryId = product.CategoryId,
                        ProductColor = product.ProductColor,
                        ProductHappyHourPrice = product.HappyHourPrice,
                        ProductId = product.Id,
                        ProductName = product.Name,
                        ProductPlu = product.Plu,
                        ProductPrice = product.Price,
                        ProductSortId = product.SortId,
                        ProductTax = product.Tax,
                        ProductTaxId = product.TaxId,
                        StaticTax = product.StaticTax,
                        WithSupplement = product.WithSupplement,
                        ProductInventoryCount = product.ProductConsisted
                    });
                }

                // Returns the array itself rather than a JSON response, leaving serialization to
                // Nancy's content negotiation.
                return toProducts.ToArray();
            });

            Post<InventoryModel[]>("/addPrinterToCategory", async _ =>
            {
                var printerInCategory = this.Bind<PrintersInCategory>();
                // Adds one printer-to-category link exactly as bound from the request.
                await PrintersInCategoryModule.AddPrinterInCategory(printerInCategory);

                // The log records the category id as the original value and the printer id as the
                // changed value; removals below use the same layout with entry type 130.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_PRINTER-IN-CATEGORY",
                    EntryType = "110",
                    OriginalValue = printerInCategory.CategoryId.ToString(),
                    ChangedValue = printerInCategory.PrinterId.ToString()
                });

                return new[] {new InventoryModel()};
            });

            Post<InventoryModel[]>("/removePrinterInCategory", async _ =>
            {
                var printerInCategory = this.Bind<PrintersInCategory>();
                // Deletes the link described by the bound PrintersInCategory.
                await PrintersInCategoryModule.DeletePrintersInCategory(printerInCategory);

                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_PRINTER-IN-CATEGORY",
                    EntryType = "130",
                    OriginalValue = printerInCategory.CategoryId.ToString(),
                    ChangedValue = printerInCategory.PrinterId.ToString()
                });

                return new[] {new InventoryModel()};
            });

            Post<InventoryModel[]>("/deleteArea", async _ =>
            {
                var area = this.Bind<Area>();
                // After the delete, the shared area list is reloaded from storage rather than
                // edited in place.
                await AreasModule.DeleteArea(area);

                SessionDispatcher.SharedSession.Areas = await AreasModule.GetAllAreas();

                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_AREA",
                    EntryType = "130",
                    OriginalValue = area.AreaName.ToString(),
                    ChangedValue = area.AreaId.ToString()
                });

                return new[] {new InventoryModel()};
            });

            Post<InventoryModel[]>("/saveArea", async _ =>
            {
                var area = this.Bind<Area>();

                // An AreaMode of 0 is replaced with the cached area count plus 2, e.g. 3 cached
                // areas give mode 5.
                if (area.AreaMode == 0)
                    area.AreaMode = SessionDispatcher.SharedSession.Areas.Count + 2;

                // Saves the area and then reloads the full area list into the shared session, so
                // the cache reflects the stored records.
                await AreasModule.SaveArea(area);

                SessionDispatcher.SharedSession.Areas = await AreasModule.GetAllAreas();

                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_AREA",
                    EntryType = "130",
                    OriginalValue = area.AreaName.ToString(),
                    ChangedValue = area.AreaId.ToString()
                });

                return new[] {new InventoryModel()};
            });

            Post<InventoryModel[]>("/saveSingleCategoryPrinter", async _ =>
            {
                var category = this.Bind<Category>();

                // A category id of 0 means a new category: it is saved, read back to obtain its
                // id, and added to the shared category cache.
                if (category.Id == 0)
                {
                    await LorsaLio.Module.CategoriesModule.SaveCategory(category);
                    var createdCategory = await LorsaLio.Module.CategoriesModule.GetLastCreatedCategory();
                    // From here on, category is the stored record, so its PrinterId is whatever
                    // storage returned.
                    category = createdCategory;
                    SessionDispatcher.SharedSession.Categories.Add(createdCategory);

                    if (category.PrinterId == 0)
                    {
                        // With no printer set, the first printer driver returned is used; indexing
                        // [0] throws when there are no drivers.
                        category.PrinterId = (await PrinterDriversModule.GetAllPrinterDrivers())[0].Id;
                    }
                }

                // All printer links of the category are removed before one is added, so the
                // category ends with the single printer given here.
                await PrintersInCategoryModule.DeleteAllPrintersInCategoriesByCategoryId(category.Id);

                await PrintersInCategoryModule.AddPrinterInCategory(new PrintersInCategory
                {
                    Id = 0, PrinterId = category.PrinterId, CategoryId = category.Id
                });

                // Logged with entry type 120, with the category id as the original value and its
                // printer id as the changed value.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_CATEGORY-PRINTER",
                    EntryType = "120",
                    OriginalValue = category.Id.ToString(),
                    ChangedValue = category.PrinterId.ToString()
                });

                return new[] {new InventoryModel()};
            });
        }
    }
}
