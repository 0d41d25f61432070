/*
 * Export record with the shared client, date string and pull number fields, a terminal id,
 * terminal brand, model and serial, and software brand and version.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk
{
	public class DataTerminal : IExportable
	{
		public string ClientId { get; set; }
		public string CreationDateString { get; set; }
		public int DrawerPullNumber { get; set; }
		public string TerminalId { get; set; }
		public string TerminalBrand { get; set; }
		public string TerminalModel { get; set; }
		public string TerminalSerial { get; set; }
		public string SoftwareBrand { get; set; }
		public string SoftwareVersion { get; set; }
	}
}
