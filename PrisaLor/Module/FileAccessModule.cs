/*
 * Takes one uploaded file, writes it under FenviZaImages in the user's Personal folder and returns
 * /user/images/ followed by its name.
 */
using System;
using System.IO;
using System.Linq;
using Nancy;

namespace PrisaLor.Module
{
    public sealed class FileAccessModule : NancyModule
    {
        public FileAccessModule()
        {
            Post("/UploadImage", parameter =>
            {
                // Single throws unless the request carries exactly one file.
                var file = Request.Files.Single();
                // Keeps only the name part of the client-supplied file name.
                var fileName = Path.GetFileName(file.Name);

                // FileMode.Create overwrites an existing file with the same name.
                using (var destination =
                    File.Open(
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                        "FenviZaImages" + Path.DirectorySeparatorChar + fileName, FileMode.Create))
                {
                    file.Value.CopyTo(destination);
                }

                return Response.AsText("/user/images/" + fileName);
            });
        }
    }
}
