// Stand-in für den Lizenzserver des Herstellers (PhoneHome, Online-Aktivierung, DATEV-Lizenzprüfung von PrisaLor).
// Kein echter Lizenzdienst: lauscht auf http://127.0.0.1:<port>/ und lehnt jede Anfrage ab
// (HTTP 403, JSON wie PhoneHomeResponse mit errorMessage). Er stellt nie eine Lizenz aus.
// Aufruf: mono LicenseServer.exe <port>   (die Adresse steht in kasse.settings.json, "LicenseServer")
using System;
using System.Net;
using System.Text;

namespace LicenseServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Aufruf: LicenseServer <port>");
                return 2;
            }

            var prefix = "http://127.0.0.1:" + Int32.Parse(args[0]) + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Lizenzserver-Stand-in lauscht auf " + prefix + " (lehnt alles ab)");

            var body = Encoding.UTF8.GetBytes("{\"Id\":0,\"errorMessage\":\"Lizenz abgelehnt\"}");
            while (true)
            {
                var context = listener.GetContext();
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> 403");
                context.Response.StatusCode = 403;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
