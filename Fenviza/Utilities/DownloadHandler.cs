using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using CefSharp;

namespace Fenviza.Utilities;

/// <summary>
/// Speichert, was das Back-Office im Browser zum Herunterladen anbietet (Exporte, Berichte), unter
/// %Personal%\BlitzKasseDownloads und zeigt den Ordner.
/// </summary>
public class DownloadHandler : IDownloadHandler
{
    public void OnBeforeDownload(Uri url, string suggestedFileName)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BlitzKasseDownloads");
        Directory.CreateDirectory(folder);
        var target = Path.Combine(folder, suggestedFileName);
        using (var client = new WebClient())
        {
            client.DownloadFile(url, target);
        }
        Process.Start(new ProcessStartInfo { FileName = folder, UseShellExecute = true });
    }
}
