/*
 * Shows the license page from the configured host on port 8001 in an embedded CefSharp browser,
 * which is set up with a German locale.
 */
using System.Windows;
using CefSharp;
using CefSharp.Wpf;

namespace Fenviza.View
{
    /// <summary>
    /// Interaktionslogik für LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow 
    {
        public LicenseWindow()
        {
            InitializeComponent();

            // Any exception from setting up CefSharp is ignored.
            try
            {
                var settings = new CefSettings();
                settings.Locale = "de";
                
                Cef.Initialize(settings);
            }
            catch (System.Exception ex)
            {
                
            }

        }

        /// <summary>
        /// Fires on each change of IsBrowserInitialized; the page loads only once the browser is
        /// ready.
        /// </summary>
        private async void Browser_OnIsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!Browser.IsBrowserInitialized)
                return;
                Browser.Load($"http://{App.NetworkConfig.HostAddress}:8001/License");
        }
    }
}
