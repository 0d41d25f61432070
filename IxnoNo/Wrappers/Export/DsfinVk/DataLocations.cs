/*
 * Export record that pairs the shared client, date string and pull number fields with a location's
 * name, address, zip code, town and turnover tax id.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk
{
	public class DataLocations : IExportable
	{
		public string ClientId { get; set; }
		public string CreationDateString { get; set; }
		public int DrawerPullNumber { get; set; }
		public string LocationName { get; set; }
		public string LocationAddress { get; set; }
		public string LocationZipCode { get; set; }
		public string LocationTown { get; set; }
		public string LocationTurnoverTaxId { get; set; }
	}
}
