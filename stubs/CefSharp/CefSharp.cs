// Stand-in für CefSharp (CefSharp, CefSharp.Wpf): Chromium wird nicht nachgebaut. ChromiumWebBrowser zeigt die Seiten im
// WebBrowser-Control von WPF; Links auf Dateien (Exporte des Back-Office) gibt er an den DownloadHandler.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace CefSharp
{
    public class CefSettings
    {
        public string Locale { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Einmal je Prozess, wie bei CefSharp; ein zweiter Aufruf wirft.</summary>
        public static bool Initialize(CefSettings settings)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Cef.Initialize darf nur einmal aufgerufen werden.");
            }
            IsInitialized = true;
            return true;
        }
    }

    /// <summary>Bekommt die Links auf Dateien, die der Browser herunterladen soll.</summary>
    public interface IDownloadHandler
    {
        void OnBeforeDownload(Uri url, string suggestedFileName);
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        private static readonly DependencyPropertyKey IsBrowserInitializedKey =
            DependencyProperty.RegisterReadOnly(nameof(IsBrowserInitialized), typeof(bool), typeof(ChromiumWebBrowser),
                new PropertyMetadata(false, (d, e) => ((ChromiumWebBrowser)d).IsBrowserInitializedChanged?.Invoke(d, e)));

        private readonly WebBrowser _browser = new WebBrowser();

        public ChromiumWebBrowser()
        {
            Content = _browser;
            _browser.Navigating += (s, e) =>
            {
                var fileName = e.Uri == null ? null : Path.GetFileName(e.Uri.LocalPath);
                if (DownloadHandler != null && !string.IsNullOrEmpty(Path.GetExtension(fileName)) &&
                    !e.Uri.LocalPath.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
                {
                    e.Cancel = true;
                    DownloadHandler.OnBeforeDownload(e.Uri, fileName);
                }
            };
            Loaded += (s, e) => SetValue(IsBrowserInitializedKey, true);
        }

        public event DependencyPropertyChangedEventHandler IsBrowserInitializedChanged;

        public bool IsBrowserInitialized => (bool)GetValue(IsBrowserInitializedKey.DependencyProperty);

        public IDownloadHandler DownloadHandler { get; set; }

        public void Load(string url)
        {
            _browser.Navigate(new Uri(url));
        }
    }
}
