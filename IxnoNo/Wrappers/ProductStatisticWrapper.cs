/*
 * Per-product statistics row with id, name, barcode, sold and inserted amounts and tax. It also
 * holds gross and net versions of minimal price, price, profit, total and total profit, the tax
 * totals and a date range kept as strings; no value here is derived from another.
 */
namespace IxnoNo.Wrappers
{
	public class ProductStatisticWrapper
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Barcode { get; set; }
		public int ItemsSold { get; set; }
		public float Tax { get; set; }
		public int InsertedAmount { get; set; }
		public int ProductConsisted { get; set; }
		public float GrossMinimalPrice { get; set; }
		public float GrossPrice { get; set; }
		public float GrossProfit { get; set; }
		public float GrossTotal { get; set; }
		public float TotalGrossProfit { get; set; }
		public float NetMinimalPrice { get; set; }
		public float NetPrice { get; set; }
		public float NetProfit { get; set; }
		public float NetTotal { get; set; }
		public float TotalNetProfit { get; set; }
		public float TotalTax { get; set; }
		public float TotalProfitTax { get; set; }
		public string DateFrom { get; set; }
		public string DateTo { get; set; }
	}
}
