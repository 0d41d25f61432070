/*
 * Serves a download page for the exported log. LogModule.CsvExportAll writes the CSV and yields
 * its name, which is spliced into an HTML template embedded in the assembly.
 */
using System.IO;
using System.Reflection;
using System.Text;
using LorsaLio.Module;
using Nancy;

namespace PrisaLor.Module
{
    public sealed class ExportModule : NancyModule
    {
        public ExportModule()
        {
            Get("/DownloadLogfile", async _ =>
            {
                var destination = await LogModule.CsvExportAll();

                var assembly = Assembly.GetExecutingAssembly();
                // The template is looked up as an embedded resource named after the assembly; a
                // missing resource gives a null stream, which the reader line turns into
                // InvalidOperationException.
                var resourceName = assembly.GetName().Name + ".Views.Download.html";

                using (var stream = assembly.GetManifestResourceStream(resourceName))
                using (var reader = new StreamReader(stream ?? throw new System.InvalidOperationException()))
                {
                    var result = reader.ReadToEnd();
                    // Every occurrence of the word placeholder in the template becomes the
                    // download path, for example /user/downloads/ followed by the exported file
                    // name.
                    var toReturn = Encoding.UTF8.GetBytes(result.Replace("placeholder",
                        "/user/downloads/" + destination));

                    return new Response
                    {
                        ContentType = "text/html", Contents = s => { s.Write(toReturn, 0, toReturn.Length);}
                    };
                }
            });
        }
    }
}
