using System;
using System.IO;
using Microsoft.AspNet.SignalR;
using Nancy.Hosting.Self;

namespace PrisaLor
{
    /// <summary>
    /// Webdienst: alle Nancy-Module, die Bilder (/user/images) und Downloads (/user/downloads) aus dem
    /// Benutzerordner und die SignalR-Hubs (/signalr).
    /// </summary>
    public static class Startup
    {
        /// <summary>
        /// Hub der Tischübersicht, über den Module Änderungen an die Seiten schicken
        /// </summary>
        public static Hubs.LevelDetail Detail { get; } = new Hubs.LevelDetail();

        public static NancyHost Start(int port)
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            foreach (var folder in new[] { "FenviZaImages", "BlitzKasseImages", "BlitzKasseDownloads", Path.Combine("BlitzKasseSettings", "Templates") })
                Directory.CreateDirectory(Path.Combine(home, folder));
            var host = new NancyHost(new Uri("http://localhost:" + port));
            host.MapStaticFolder("/user/images", Path.Combine(home, "FenviZaImages"), Path.Combine(home, "BlitzKasseImages"));
            host.MapStaticFolder("/user/downloads", Path.Combine(home, "BlitzKasseDownloads"));
            // Nancys Standard-Konvention für statische Inhalte: der Ordner Content neben der exe (Skripte der Office-Seiten)
            host.MapStaticFolder("/Content", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content"));
            host.Map("/signalr", GlobalHost.HandleRequest);
            host.Start();
            return host;
        }
    }
}
