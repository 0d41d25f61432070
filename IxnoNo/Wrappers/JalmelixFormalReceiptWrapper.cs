/*
 * Holds the data for a formal receipt: issuer company and bank details, customer details, receipt
 * number, date and handler, the sold items, sum strings, payment type, and tax title and value
 * pairs. Every value except the item array is a string, so amounts and dates arrive already
 * formatted for display.
 */
namespace IxnoNo.Wrappers
{
	/// <summary>
	/// Both parts are strings, so a rate and its amount are shown exactly as the caller formatted
	/// them.
	/// </summary>
	public class TaxRelationHelper
	{
		public string TaxTitle { get; set; }
		public string TaxValue { get; set; }
	}

	public class FormalReceiptWrappers
	{
		//Logo Location Folder
		public string FormalLogoName { get; set; }

		//Rechung an von
		public string CompanyName { get; set; }
		public string CompanyAddress { get; set; }
		public string CompanyZipCity { get; set; }
		public string CompanyOwner { get; set; }
		public string CompanyComment { get; set; }

		//weitere Angaben
		public string CompanyTaxId { get; set; }
		public string CompanyEmail { get; set; }
		public string CompanyAccount { get; set; }
		public string CompanyBankName { get; set; }
		public string CompanyBankSwift { get; set; }
		public string CompanyBankCountry { get; set; }
		public string CompanyBankIban { get; set; }
		public string CompanyBankNumber { get; set; }
		public string CompanyPhone { get; set; }

		//Rechnung für 

		public string CustomerName { get; set; }
		public string CustomerCompany { get; set; }
		public string CustomerAddress { get; set; }
		public string CustomerZipCity { get; set; }
		public string CustomerComment { get; set; }
		public string CustomerNumber { get; set; }

		//Belegdaten

		public string ReceiptNumber { get; set; }
		/// <summary>
		/// A string, so its format is whatever the caller writes.
		/// </summary>
		public string ReceiptDate { get; set; }
		public string HandlerName { get; set; }

		//Items
		public SoldProduct[] ReceiptItems { get; set; }

		//Summe: 154,00 Netto: 128,50 USt.: 25,50

		public string ReceiptSum { get; set; }
		/// <summary>
		/// In the sample line above, 128,50 net plus 25,50 tax makes the 154,00 sum; these three
		/// strings are not checked against each other here.
		/// </summary>
		public string ReceiptNet { get; set; }
		public string ReceiptTax { get; set; }

		//Payment
		public string PaymentType { get; set; }

		//Tax Helper
		public TaxRelationHelper[] TaxData { get; set; }
	}
}
