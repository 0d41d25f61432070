/*
 * Report view models nested in one container class. LedgerModel and DrawerPullModel carry the same
 * company header, date range, receipt numbering and money totals, and differ only in the row type
 * of Entries. Both use the user, category and drawer pull row classes declared beside them. Every
 * member is a plain settable property, so nothing is computed here.
 */
namespace IxnoNo.Wrappers
{
	/// <summary>
	/// Has no members of its own and only scopes the nested classes, which are referenced as
	/// ReportContainer.LedgerModel and so on.
	/// </summary>
	public class ReportContainer
	{
		/// <summary>
		/// Ledger header and totals; Entries holds LedgerRow items with date, receipt id, sum and
		/// comment.
		/// </summary>
		public class LedgerModel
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
			public LedgerRow[] Entries { get; set; }
			public UserReportRow[] UserEntries { get; set; }
			public CategoryReportRow[] CategoryEntries { get; set; }
			public int ReturnIndex { get; set; }
			/// <summary>
			/// Each DrawerPullDisplay carries its own start and end receipt numbers, separate from
			/// the model-wide StartReceiptNumber and EndReceiptNumber below.
			/// </summary>
			public DrawerPullDisplay[] Pulls { get; set; }
			public int StartReceiptNumber { get; set; }
			public int EndReceiptNumber { get; set; }
			public int ReceiptNumber { get; set; }
			public int CustomerSalesCount { get; set; }
			public double CustomerSalesSum { get; set; }
		
			/// <summary>
			/// Money totals on the models are double, while the row classes below keep their sums
			/// as float with about seven significant digits.
			/// </summary>
			public double SumTaxed { get; set; }
			public double CashTax { get; set; }
			public double EcTax { get; set; }
			public double SumWithoutTax { get; set; }
			public double TaxSum { get; set; }
			public double CashSum { get; set; }
			public double ElectronicCashSum { get; set; }
			public double CanceledSum { get; set; }
			public double InputSum { get; set; }
			public double OutputSum { get; set; }
			public int ReceiptsCount { get; set; }
			public int ProductsCount { get; set; }
			public int InputCount { get; set; }
			public int OutputCount { get; set; }
			public int ReportNumber { get; set; }
			public double CashInDrawer { get; set; }
			public string ExecutedDate { get; set; }
			public string ReturnStartDate { get; set; }
			public string ReturnEndDate { get; set; }
		}

		/// <summary>
		/// Has the same fields as LedgerModel except Entries, which holds DrawerTaxReportRow items
		/// instead of LedgerRow, so a change to a shared field must be made in both models.
		/// </summary>
		public class DrawerPullModel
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
			public DrawerTaxReportRow[] Entries { get; set; }
			public UserReportRow[] UserEntries { get; set; }
			public CategoryReportRow[] CategoryEntries { get; set; }
			public int ReturnIndex { get; set; }
			public DrawerPullDisplay[] Pulls { get; set; }
			public int StartReceiptNumber { get; set; }
			public int EndReceiptNumber { get; set; }
			public int ReceiptNumber { get; set; }
			public int CustomerSalesCount { get; set; }
			public double CustomerSalesSum { get; set; }
		
			public double SumTaxed { get; set; }
			public double CashTax { get; set; }
			public double EcTax { get; set; }
			public double SumWithoutTax { get; set; }
			public double TaxSum { get; set; }
			public double CashSum { get; set; }
			public double ElectronicCashSum { get; set; }
			public double CanceledSum { get; set; }
			public double InputSum { get; set; }
			public double OutputSum { get; set; }
			public int ReceiptsCount { get; set; }
			public int ProductsCount { get; set; }
			public int InputCount { get; set; }
			public int OutputCount { get; set; }
			public int ReportNumber { get; set; }
			public double CashInDrawer { get; set; }
			public string ExecutedDate { get; set; }
			public string ReturnStartDate { get; set; }
			public string ReturnEndDate { get; set; }
		}

		/// <summary>
		/// One row per tax rate, with the rate as float and the tax, gross and net amounts as
		/// double.
		/// </summary>
		public class DrawerTaxReportRow
		{
			public float TaxValue { get; set; }
			public double TaxTotal { get; set; }
			public double WithTaxSum { get; set; }
			public double WithoutTax { get; set; }
		}

		/// <summary>
		/// ReceiptId is an int here, while ActivateRksvWrapper, AdditionalReceiptData and DataPull
		/// keep receipt ids as strings.
		/// </summary>
		public class LedgerRow
		{
			public string Date { get; set; }
			public int ReceiptId { get; set; }
			public double Sum { get; set; }
			public string Comment { get; set; }
		}

		/// <summary>
		/// Receipt range and number of one drawer pull, with the date already held as a string.
		/// </summary>
		public class DrawerPullDisplay
		{
			public int StartReceiptNumber { get; set; }
			public int EndReceiptNumber { get; set; }
			public int DrawerPullNumber { get; set; }
			public string PullDate { get; set; }
		}

		/// <summary>
		/// Report number, user name, float sum and date string; neither model here holds an array
		/// of this type.
		/// </summary>
		public class ExpressPullDisplay
		{
			public int ReportNumber { get; set; }
			public string UserName { get; set; }
			public float Sum { get; set; }
			public string Date { get; set; }
		}

		/// <summary>
		/// ProductSum is stored apart from ProductPrice and ProductCount and is not derived from
		/// them here; price 2.50 and count 4 would only match a sum of 10.00 if the caller sets it
		/// so.
		/// </summary>
		public class ReceiptReportRow
		{
			public string ProductName { get; set; }
			public float ProductPrice { get; set; }
			public int ProductCount { get; set; }
			public float ProductSum { get; set; }
			public float TaxValue { get; set; }
			public double TaxTotal { get; set; }
			public int Plu { get; set; }
			public int ProductId { get; set; }
		}

		/// <summary>
		/// Name and float sum pair that fills the UserEntries array of both models;
		/// CategoryReportRow does the same for CategoryEntries.
		/// </summary>
		public class UserReportRow
		{
			public string UserName { get; set; }
			public float UserSum { get; set; }
		}

		public class CategoryReportRow
		{
			public string CategoryName { get; set; }
			public float CategorySum { get; set; }
		}
	}
}
