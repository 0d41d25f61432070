/*
 * Extends Product with its own Product-prefixed id, barcode, PLU, name, price, happy-hour price,
 * tax, category, sort and inventory properties, plus flags and a kitchen name. These are declared
 * here, not as overrides.
 */
namespace IxnoNo.Wrappers
{
	public class WrappedProduct : Product
	{
		public int ProductId { get; set; }
		public string ProductBarcode { get; set; }
		/// <summary>
		/// The PLU is a string here, whereas ReceiptReportRow.Plu is an int.
		/// </summary>
		public string ProductPlu { get; set; }
		public string ProductName { get; set; }
		public float ProductPrice { get; set; }
		public float ProductHappyHourPrice { get; set; }
		public int ProductTaxId { get; set; }
		public float ProductTax { get; set; }
		public bool StaticTax { get; set; }
		public int ProductCategoryId { get; set; }
		public int ProductSortId { get; set; }
		public bool WithSupplement { get; set; }
		public int ProductInventoryCount { get; set; }
		/// <summary>
		/// Starts as an empty string; the other string properties start null.
		/// </summary>
		public string ProductColor { get; set; } = "";
		public bool IsHoldingSet { get; set; }
		public bool HasVariablePrice { get; set; }
		public string KitchenName { get; set; }
	}
}
