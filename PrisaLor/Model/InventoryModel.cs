/*
 * Builds a snapshot of inventory data when constructed. Categories, areas and products come from
 * the shared session, while printer drivers, printer-to-category links and taxes come from module
 * calls. Each session product is copied into a WrappedProduct along with its looked-up barcode. A
 * first category is then chosen as the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorsaLio;
using LorsaLio.Module;
using IxnoNo;
using IxnoNo.Wrappers;

namespace PrisaLor.Model;

public class InventoryModel
{
    /// <summary>
    /// Each module call is awaited through .Result, so the constructor blocks until every lookup
    /// finishes.
    /// </summary>
    public InventoryModel()
    {
        Categories = SessionDispatcher.SharedSession.Categories.ToArray();
        Printers = PrinterDriversModule.GetAllPrinterDrivers().Result.ToArray();

        PrintersInCategories = PrintersInCategoryModule.GetAllPrintersInCategories().Result.ToArray();

        var wrappedProducts = new List<WrappedProduct>();
        // Each product needs its own blocking barcode lookup.
        foreach (var product in SessionDispatcher.SharedSession.Products)
            try
            {
                // An exception while building a product or fetching its barcode drops only that
                // product, and the loop moves on to the next.
                wrappedProducts.Add(new WrappedProduct
                {
                    ProductCategoryId = product.CategoryId,
                    ProductBarcode = ProductsModule.GetBarcodeByProduct(product).Result,
                    ProductColor = product.ProductColor,
                    ProductHappyHourPrice = product.HappyHourPrice, ProductId = product.Id, ProductName = product.Name,
                    ProductPlu = product.Plu, ProductPrice = product.Price, ProductSortId = product.SortId,
                    ProductTax = product.Tax, ProductTaxId = product.TaxId, StaticTax = product.StaticTax,
                    WithSupplement = product.WithSupplement, ProductInventoryCount = product.ProductConsisted,
                    IsHoldingSet = product.IsHoldingSet, HasVariablePrice = product.HasVariablePrice,
                    KitchenName = product.KitchenName
                });
            }

            catch (Exception)
            {
            }


        // If no products were wrapped, one default WrappedProduct is added. With zero session
        // products, or if every product threw, Products ends up with length 1.
        if (wrappedProducts.Count() == 0) wrappedProducts.Add(new WrappedProduct());

        Products = wrappedProducts.ToArray();


        Taxes = TaxesModule.GetAllTaxes().Result.ToArray();

        Areas = SessionDispatcher.SharedSession.Areas.ToArray();

        // When categories exist, the first one goes to SelectedProductCategorie. When none exist,
        // a new empty Category goes to SelectedCategory instead, so only one of the two is set.
        if (Categories.Count() != 0)
            SelectedProductCategorie = Categories[0];
        else
            SelectedCategory = new Category();
    }

    public Category[] Categories
    {
        get;
        set;
    }

    public PrinterDriver[] Printers
    {
        get;
        set;
    }

    public WrappedProduct[] Products
    {
        get;
        set;
    }

    public Tax[] Taxes
    {
        get;
        set;
    }

    public Category SelectedCategory
    {
        get;
        set;
    }

    /// <summary>
    /// The constructor leaves this null.
    /// </summary>
    public WrappedProduct SelectedProduct
    {
        get;
        set;
    }

    public Category SelectedProductCategorie
    {
        get;
        set;
    }

    public PrintersInCategory[] PrintersInCategories
    {
        get;
        set;
    }

    public Area[] Areas
    {
        get;
        set;
    }
}
