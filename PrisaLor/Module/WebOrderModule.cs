/*
 * Serves a web ordering client through two Nancy routes that both resolve the caller's table from
 * the "me" query value. GET /AllWebOrders returns that table's active composite order items
 * together with the full catalog of additions, categories, products and supplements. POST
 * /WebOrder binds a product from the request body, rebuilds it with the stored price and tax, and
 * adds it to the table through ExecuteSelectProduct. When that product is a holding set with chain
 * links, its chained products are added as well. It then answers with the catalog and the table's
 * refreshed orders. Both routes wrap their single result in a one-element array.
 */
using PrisaLor.Model;
using IxnoNo;
using IxnoNo.Wrappers;
using System.Collections.Generic;
using System.Linq;
using static LorsaLio.Module.CategoriesModule;
using static LorsaLio.Module.CompositeOrderItemModule;
using static LorsaLio.Module.OrderItemsModule;
using static LorsaLio.Module.ProductAdditionModule;
using static LorsaLio.Module.ProductsModule;
using static LorsaLio.Module.ProductSupplementModule;
using static LorsaLio.Module.TaxesModule;
using static LorsaLio.Module.LevelsDetailModule;
using static LorsaLio.Module.ChainProductModule;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    public sealed class WebOrderModule : Nancy.NancyModule
    {
        public WebOrderModule()
        {
            Get<WebOrderModel[]>("/AllWebOrders", async _ =>
            {
                // Quotes and slashes are stripped and the rest is used as a list position, not as
                // an Id: "\"3\"" becomes "3", and the table is levelDetails[3].Id. A non-numeric
                // value or a position outside the list throws.
                string sessionId = ((string)Request.Query["me"].Value).Replace("\"", "").Replace("/", "");
                var levelDetails = await LorsaLio.Module.LevelsDetailModule.GetAllLevelDetails();
                var detailId = levelDetails[int.Parse(sessionId)].Id;


                WebOrderModel model = new WebOrderModel()
                {
                    ActiveOrders = (await LorsaLio.Module.CompositeOrderItemModule.GetAllCompositeOrderItems()).Where(x => x.TableId == detailId).ToArray(),
                    AvailableAdditions = (await LorsaLio.Module.ProductAdditionModule.GetAllProductAdditions()).ToArray(),
                    AvailableCategories = (await LorsaLio.Module.CategoriesModule.GetAllCategories()).ToArray(),
                    AvailableProducts = (await LorsaLio.Module.ProductsModule.GetAllProducts()).Select(prod => new WrappedProduct
                    {
                        ProductCategoryId = prod.CategoryId,
                        ProductBarcode = LorsaLio.Module.ProductsModule.GetBarcodeByProduct(prod).Result,
                        ProductColor = prod.ProductColor,
                        ProductHappyHourPrice = prod.HappyHourPrice,
                        ProductId = prod.Id,
                        ProductName = prod.Name,
                        ProductPlu = prod.Plu,
                        ProductPrice = prod.Price,
                        ProductSortId = prod.SortId,
                        ProductTax = prod.Tax,
                        ProductTaxId = prod.TaxId,
                        StaticTax = prod.StaticTax,
                        WithSupplement = prod.WithSupplement,
                        ProductInventoryCount = prod.ProductConsisted,
                        IsHoldingSet = prod.IsHoldingSet,
                        HasVariablePrice = prod.HasVariablePrice,
                    }).ToArray(),
                    AvailableSupplements = (await LorsaLio.Module.ProductSupplementModule.GetAllProductSupplements())
                    .Select(sup => new WrappedSupplement
                    {
                        CategoryId = sup.CategoryId,
                        Color = sup.Color,
                        Consisted = sup.Consisted,
                        Id = sup.Id,
                        ModeId = sup.ModeId,
                        Name = sup.Name,
                        SortId = sup.SortId
                    }).ToArray()
                };

                return new WebOrderModel[] { model };
            });

            Post<WebOrderModel[]>("/WebOrder", async _ =>
            {
                string sessionId = ((string)Request.Query["me"].Value).Replace("\"", "").Replace("/", "");
                var levelDetails = await LorsaLio.Module.LevelsDetailModule.GetAllLevelDetails();
                var detailId = levelDetails[int.Parse(sessionId)].Id;

                WebOrderModel model = new WebOrderModel();

                // The posted body is bound onto a WrappedProduct; only its ProductId has to match
                // a stored product.
                WrappedProduct wrappedProduct = this.Bind<WrappedProduct>();
                // First throws when no stored product has the posted Id, so unknown products end
                // the request before anything is added.
                var storedProduct = (await LorsaLio.Module.ProductsModule.GetAllProducts()).First(prod => prod.Id == wrappedProduct.ProductId);
                Product fromJson = new Product()
                {
                    Name = wrappedProduct.ProductName,
                    CategoryId = wrappedProduct.ProductCategoryId,
                    ProductColor = wrappedProduct.ProductColor,
                    HappyHourPrice = wrappedProduct.ProductHappyHourPrice,
                    Id = wrappedProduct.ProductId,
                    KitchenName = "",
                    MaxDiscount = wrappedProduct.ProductHappyHourPrice,
                    Price = storedProduct.HasVariablePrice ? wrappedProduct.ProductPrice : storedProduct.Price,
                    Plu = wrappedProduct.ProductPlu,
                    ProductConsisted = wrappedProduct.ProductInventoryCount,
                    SortId = wrappedProduct.ProductSortId,
                    StaticTax = wrappedProduct.StaticTax,
                    WithSupplement = wrappedProduct.WithSupplement,
                    TaxId = storedProduct.TaxId,
                    Tax = (await LorsaLio.Module.TaxesModule.GetTaxById(storedProduct.TaxId)).TaxValue,
                    IsHoldingSet = wrappedProduct.IsHoldingSet,
                    HasVariablePrice = wrappedProduct.HasVariablePrice
                };

                var chainedList = await LorsaLio.Module.ChainProductModule.GetAllChainedProducts();
                // Variable-priced products are excluded here, which affects both the catalog
                // returned by this route and which chained products can be found below.
                var products = (await LorsaLio.Module.ProductsModule.GetAllProducts()).Where(prod => prod.HasVariablePrice == false);



                model.AvailableAdditions = (await LorsaLio.Module.ProductAdditionModule.GetAllProductAdditions()).ToArray();
                model.AvailableCategories = (await LorsaLio.Module.CategoriesModule.GetAllCategories()).ToArray();
                // Unlike the GET route, this catalog lists only fixed-price products.
                model.AvailableProducts = products.Select(prod => new WrappedProduct
                {
                    ProductCategoryId = prod.CategoryId,
                    ProductBarcode = LorsaLio.Module.ProductsModule.GetBarcodeByProduct(prod).Result,
                    ProductColor = prod.ProductColor,
                    ProductHappyHourPrice = prod.HappyHourPrice,
                    ProductId = prod.Id,
                    ProductName = prod.Name,
                    ProductPlu = prod.Plu,
                    ProductPrice = prod.Price,
                    ProductSortId = prod.SortId,
                    ProductTax = prod.Tax,
                    ProductTaxId = prod.TaxId,
                    StaticTax = prod.StaticTax,
                    WithSupplement = prod.WithSupplement,
                    ProductInventoryCount = prod.ProductConsisted,
                    IsHoldingSet = prod.IsHoldingSet,
                    HasVariablePrice = prod.HasVariablePrice,
                }).ToArray();
                model.AvailableSupplements = (await LorsaLio.Module.ProductSupplementModule.GetAllProductSupplements())
                    .Select(sup => new WrappedSupplement
                    {
                        CategoryId = sup.CategoryId,
                        Color = sup.Color,
                        Consisted = sup.Consisted,
                        Id = sup.Id,
                        ModeId = sup.ModeId,
                        Name = sup.Name,
                        SortId = sup.SortId
                    }).ToArray();
                // The table's item count is taken once before any additions, and the same value is
                // passed for every product added in this request.
                var cartCount = (await LorsaLio.Module.CompositeOrderItemModule.GetAllCompositeOrderItems()).Count(x => x.TableId == detailId);
                // Chained items are added only when the product is flagged as a holding set and
                // has at least one chain link with itself as master; otherwise only the product
                // itself is added.
                if (fromJson.IsHoldingSet && chainedList.Count(product => product.MasterId == fromJson.Id) != 0)
                {
                        var productList = new List<Product>() { fromJson };
                        // Each chain link is resolved against the fixed-price products, and
                        // unresolved links are dropped. For example, master 10 with links to 11
                        // and 12, where 12 has a variable price, yields the list 10, 11.
                        productList.AddRange(chainedList.Where(product => product.MasterId == fromJson.Id).Select(chainLink => products.FirstOrDefault(product => product.Id == chainLink.ChainId)).Where(product => product != null));
                        foreach (var product in productList)
                        {
                            // The returned OrderItem is not used; the effect is seen through the
                            // refreshed orders read afterwards.
                            ExecuteSelectProduct(product, detailId, cartCount);
                        }
                }
                else
                {
                    ExecuteSelectProduct(fromJson, detailId, cartCount);
                }



                // Orders are read again after the additions so the response includes the items
                // just added.
                model.ActiveOrders = (await LorsaLio.Module.CompositeOrderItemModule.GetAllCompositeOrderItems()).Where(x => x.TableId == detailId).ToArray();
                return new WebOrderModel[] { model };
            });
        }

        /// <summary>
        /// Passes the product to AddWebOrderItemToList with the fixed source label "WebOrder", the
        /// table's level detail Id and the cart count, and returns the created item.
        /// </summary>
        private OrderItem ExecuteSelectProduct(Product product, int levelDetailId, int cartCount, int priceDevation = 0)
        {
            try
            {
                return LorsaLio.Module.OrderItemsModule.AddWebOrderItemToList(product, "WebOrder", levelDetailId, cartCount, "", 1, 0, false);
            }
            catch (System.Exception)
            {
            }

            // Any exception from the add is swallowed and reported only as a null result, so the
            // POST route still returns normally.
            return null;
        }
    }

}
