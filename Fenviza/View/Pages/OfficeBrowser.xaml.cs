/*
 * Hosts an embedded Chromium browser page that logs into a remote web view once the control is
 * ready. The constructor sets up Chromium with a German locale before the XAML builds the control,
 * then attaches a download handler; the initialization event then loads a login URL on port 8001
 * that carries the current HTTP session id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Fenviza.Utilities;
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Practices.ServiceLocation;
using CyriLix.ViewModel;

namespace Fenviza.View.Pages
{
    /// <summary>
    /// Interaktionslogik für OfficeBrowser.xaml
    /// </summary>
    public partial class OfficeBrowser : Page
    {
        public OfficeBrowser()
        {
            // Any exception from initializing Chromium is swallowed, so the page is still built
            // and shown.
            try
            {
                var settings = new CefSettings { Locale = "de-DE" };
                Cef.Initialize(settings);
            }
            catch (Exception)
            {
                // ignored
            }

            InitializeComponent();
            // Browser exists only after InitializeComponent has run, so the handler must be
            // attached afterwards.
            Browser.DownloadHandler = new DownloadHandler();
        }

        private void Browser_OnIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event fires on every change of the flag, so loading happens only on the change
            // to initialized.
            if (Browser.IsBrowserInitialized)
            {
                var ip = App.NetworkConfig.ClientMode
                    ? App.NetworkConfig.HostAddress
                    : "127.0.0.1";
                var sessionId = ServiceLocator.Current.GetInstance<MainViewModel>().HttpDataService.SessionId;
                Browser.Load("http://" + ip + ":8001/RemoteLogin?me=" + sessionId);
            }
        }
    }
}
