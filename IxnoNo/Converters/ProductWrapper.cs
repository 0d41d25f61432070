/*
 * Converts between Product and WrappedProduct by copying each field by hand, one object or one
 * sequence at a time. The sequence methods use Select, so no object is built until the result is
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using IxnoNo.Wrappers;

namespace IxnoNo.Converters
{
    public static class ProductWrapper
    {
        public static WrappedProduct WrapProduct(this Product toWrap, string productBarcode = "")
        {
            // The barcode comes only from the caller, since Product supplies none.
            // ProductConsisted maps to ProductInventoryCount, and the other fields keep their
            // meaning under a Product prefix.
            WrappedProduct wrap = new WrappedProduct
            {
                ProductId = toWrap.Id,
                ProductBarcode = productBarcode,
                ProductPlu = toWrap.Plu,
                ProductName = toWrap.Name,
                ProductPrice = toWrap.Price,
                ProductHappyHourPrice = toWrap.HappyHourPrice,
                ProductTaxId = toWrap.TaxId,
                ProductTax = toWrap.Tax,
                StaticTax = toWrap.StaticTax,
                ProductCategoryId = toWrap.CategoryId,
                ProductColor = toWrap.ProductColor,
                ProductSortId = toWrap.SortId,
                WithSupplement = toWrap.WithSupplement,
                ProductInventoryCount = toWrap.ProductConsisted,
                IsHoldingSet = toWrap.IsHoldingSet,
                HasVariablePrice = toWrap.HasVariablePrice,
                KitchenName = toWrap.KitchenName
            };

            return wrap;
        }

        /// <summary>
        /// Barcodes pair with products by position, so barCodes needs at least as many entries as
        /// toWrap yields. Otherwise enumeration throws ArgumentOutOfRangeException.
        /// </summary>
        public static IEnumerable<WrappedProduct> WrapProductList(this IEnumerable<Product> toWrap, List<string> barCodes = null)
        {
            // Example: products [A, B] with barCodes ["123", null] give A the barcode "123" and B
            // the empty string. With no list at all, every product gets the empty string.
            return toWrap.Select((t, index) => WrapProduct(t, barCodes != null ? (barCodes[index] ?? string.Empty) : string.Empty));
        }

        public static Product UnwrapProduct(this WrappedProduct toUnwrap)
        {
            // ProductBarcode has no Product counterpart, so a barcode is lost on unwrapping. A
            // wrap and unwrap round trip keeps every other field.
            Product unwrap = new Product
            {
                Id = toUnwrap.ProductId,
                Plu = toUnwrap.ProductPlu,
                Name = toUnwrap.ProductName,
                Price = toUnwrap.ProductPrice,
                HappyHourPrice = toUnwrap.ProductHappyHourPrice,
                TaxId = toUnwrap.ProductTaxId,
                Tax = toUnwrap.ProductTax,
                StaticTax = toUnwrap.StaticTax,
                CategoryId = toUnwrap.ProductCategoryId,
                ProductColor = toUnwrap.ProductColor,
                SortId = toUnwrap.ProductSortId,
                WithSupplement = toUnwrap.WithSupplement,
                ProductConsisted = toUnwrap.ProductInventoryCount,
                IsHoldingSet = toUnwrap.IsHoldingSet,
                HasVariablePrice = toUnwrap.HasVariablePrice,
                KitchenName = toUnwrap.KitchenName
            };

            return unwrap;
        }

        public static IEnumerable<Product> UnwrapProductCollection(this IEnumerable<WrappedProduct> toUnwrap)
        {
            return toUnwrap.Select(wrappedProduct => wrappedProduct.UnwrapProduct());
        }
    }
}
