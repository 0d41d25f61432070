using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CyriLix.Utility;
using Fenviza.Utilities;

namespace Fenviza
{
    /// <summary>
    /// Start der Kasse: Verbindung zum Server (connection.json), Startbild nach Edition, Dialog-Empfänger, Hauptfenster.
    /// </summary>
    public partial class App
    {
        public static NetworkSetup NetworkConfig { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            StartupHelpers.SetupServerConnection();
            var splashScreenPath = StartupHelpers.GetSplashScreenPath();
            if (splashScreenPath == null)
            {
                // Server nicht erreichbar: GetSplashScreenPath hat die Anwendung schon beendet
                return;
            }

            Window splash = null;
            if (File.Exists(splashScreenPath))
            {
                splash = new Window
                {
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Content = new Image { Source = new BitmapImage(new System.Uri(Path.GetFullPath(splashScreenPath))) }
                };
                splash.Show();
            }

            DialogMessageReceivers.Register();
            MainWindow = new MainWindow();
            MainWindow.Show();
            splash?.Close();
        }
    }
}
