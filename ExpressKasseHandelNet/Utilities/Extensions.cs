using System.Drawing;
using System.IO;
using System.Net;

namespace ExpressKasseHandelNet.Utilities
{
    public static class Extensions
    {
        /// <summary>
        /// Lädt ein Bild von einer Adresse (Bilder des Servers unter /user/images)
        /// </summary>
        public static Image FromWebSource(string url)
        {
            using (var client = new WebClient())
                return Image.FromStream(new MemoryStream(client.DownloadData(url)));
        }
    }
}
