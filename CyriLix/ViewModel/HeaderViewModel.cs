using CyriLix.Interfaces;
using GalaSoft.MvvmLight;

namespace CyriLix.ViewModel
{
	/// <summary>
	/// Kopfzeile: die Edition der Kasse (GastroL, HandelM ...) aus der Konfiguration des Servers.
	/// </summary>
	public class HeaderViewModel : ViewModelBase
	{
		private readonly IHttpDataService _httpDataService;

		public HeaderViewModel(IHttpDataService httpDataService)
		{
			_httpDataService = httpDataService;
		}

		public string SoftwareEdition => _httpDataService.CurrentConfig.SoftwareEdition;
	}
}
