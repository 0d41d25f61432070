/*
 * Export record with the shared client, date string and pull number fields, plus register brand,
 * model and serial, software brand and version, and base currency.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk
{
	public class DataCashRegister : IExportable
	{
		public string ClientId { get; set; }
		public string CreationDateString { get; set; }
		public int DrawerPullNumber { get; set; }
		public string RegisterBrand { get; set; }
		public string RegisterModel { get; set; }
		public string RegisterSerial { get; set; }
		public string SoftwareBrand { get; set; }
		public string SoftwareVersion { get; set; }
		public string BaseCurrency { get; set; }
		/// <summary>
		/// Typed as string, not bool, so whatever text the caller sets is exported as is.
		/// </summary>
		public string TurnoverTaxIdUnavailable { get; set; }
	}
}
