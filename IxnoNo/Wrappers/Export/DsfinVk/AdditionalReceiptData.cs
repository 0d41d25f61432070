/*
 * Export record that ties a receipt id and position id to product, GTIN, category, unit and tax id
 * data, with count, factor and gross, net and tax base-price sums. It opens with the client id,
 * creation date string and drawer pull number that every export class in this folder shares.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk
{
	public class AdditionalReceiptData : IExportable
	{
		public string ClientId { get; set; }
		public string CreationDateString { get; set; }
		public int DrawerPullNumber { get; set; }
		public string ReceiptId { get; set; }
		public string PositionId { get; set; }
		public string ProductId { get; set; }
		public string GtIn { get; set; }
		public string ProductName { get; set; }
		public string CategoryId { get; set; }
		public string CategoryName { get; set; }
		/// <summary>
		/// Count and Factor are floats, so fractional quantities can be stored.
		/// </summary>
		public float Count { get; set; }
		public float Factor { get; set; }
		public string Unit { get; set; }
		public int TaxId { get; set; }
		public float BasePriceGrossSum { get; set; }
		public float BasePriceNettSum { get; set; }
		public float BasePriceTaxSum { get; set; }
	}
}
