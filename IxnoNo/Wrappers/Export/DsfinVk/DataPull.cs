/*
 * Export record for one drawer pull. It holds the shared client, date string and pull number
 * fields, a receipt id and the first and final receipt ids, entry day and tax version strings,
 * company address and tax ids, and two float transaction sums.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk
{
	public class DataPull : IExportable
	{
		public string ClientId { get; set; }
		public string CreationDateString { get; set; }
		public int DrawerPullNumber { get; set; }
		public string ReceiptId { get; set; }
		public string EntryDay { get; set; }
		public string TaxVersion { get; set; }
		public string FirstReceiptId { get; set; }
		public string FinalReceiptId { get; set; }
		public string CompanyName { get; set; }
		public string Address { get; set; }
		public string ZipCode { get; set; }
		public string Town { get; set; }
		public string Country { get; set; }
		public string TaxRegistrationNumber { get; set; }
		public string TurnoverTaxId { get; set; }
		/// <summary>
		/// Single-precision float keeps about seven significant digits, so a total such as
		/// 123456.78 cannot keep its last cent exactly.
		/// </summary>
		public float TransactionSum { get; set; }
		public float BarTransactionSum { get; set; }
	}
}
