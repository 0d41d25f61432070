/*
 * Export record with the shared client id, creation date string and drawer pull number. These are
 * followed by an integer agency id and the agency's name, address, zip, town and two tax
 * identifiers as strings.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk
{
	public class DataAgency : IExportable
	{
		public string ClientId { get; set; }
		public string CreationDateString { get; set; }
		public int DrawerPullNumber { get; set; }

		public int AgencyId { get; set; }
		public string AgencyName { get; set; }
		public string AgencyAddress { get; set; }
		public string AgencyZipCode { get; set; }
		public string AgencyTown { get; set; }
		public string AgencyTaxNumber { get; set; }
		public string AgencyTurnoverTaxId { get; set; }
	}
}
