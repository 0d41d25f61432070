/*
 * Report data in which PressReportModel carries company header fields, start, end and return date
 * strings, and two PressReportEntry arrays, one with single entries and one aggregated by tax.
 * Each entry holds a name, a barcode, a float tax rate and double sums.
 */
namespace IxnoNo.Wrappers
{
	public class PressReportEntry
	{
		/// <summary>
		/// Name and Barcode start as empty strings rather than null.
		/// </summary>
		public string Name { get; set; } = string.Empty;
		public string Barcode { get; set; } = string.Empty;
		public float Tax { get; set; }
		public double Sum { get; set; }
		public double TaxTotal { get; set; }
	}


	public class PressReportModel
	{
		public string CompanyName { get; set; }
		public string CompanyAdress { get; set; }
		public string CompanyZip { get; set; }
		public string CompanyCity { get; set; }
		public string CompanyPhone { get; set; }
		public string CompanyOwner { get; set; }
		public string CompanyEmail { get; set; }
		public string CompanyTurnTaxId { get; set; }
		public string StartDate { get; set; }
		public string EndDate { get; set; }
		public string ReturnStartDate { get; set; }
		public string ReturnEndDate { get; set; }
		public PressReportEntry[] SingleEntries { get; set; }
		public PressReportEntry[] AggregatedByTax { get; set; }
	}
}
