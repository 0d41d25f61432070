using System.Windows;
using CefSharp;
using CyriLix.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Kassenabschluss (Z-Bon) im Back-Office des Servers: /DrawerPullSingle mit der Sitzung des Benutzers.
    /// </summary>
    public partial class DrawerPullSingle
    {
        public DrawerPullSingle()
        {
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings { Locale = "de-DE" });
            }
            InitializeComponent();
        }

        private void Browser_OnIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!Browser.IsBrowserInitialized)
            {
                return;
            }
            var ip = App.NetworkConfig.ClientMode ? App.NetworkConfig.HostAddress : "127.0.0.1";
            var sessionId = ServiceLocator.Current.GetInstance<MainViewModel>().HttpDataService.SessionId;
            Browser.Load("http://" + ip + ":8001/DrawerPullSingle?me=" + sessionId);
        }
    }
}
