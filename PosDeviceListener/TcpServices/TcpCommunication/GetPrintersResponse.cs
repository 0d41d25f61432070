/*
 * Serves printer-related HTTP routes. It sends a test print to a named printer and forwards raw
 * print payloads to a printer, resolving "@SysDefault" to the Windows default printer. It also
 * lists local printers, through WMI on Windows or PrintByteCollectionLinux on Unix-like platforms,
 * and reports the connected magnetic key value. Print handlers echo the printer name back as JSON
 * whether or not printing succeeded.
 */
using PrisaLor.Containers;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using PosDeviceListener.TcpServices.Print;
using PosDeviceListener.Utilities;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    [RestResource]
    public sealed class GetPrintersResponse
    {
        #region Methods

        /// <summary>
        /// Gsts the get print test requests.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = @"^/printers/test/[\w\/\\ ]+$")]
        public IHttpContext HandleGetPrintTestRequests(IHttpContext context)
        {
            // The printer name is the remainder of the path, so "/printers/test/Kitchen 1" yields
            // "Kitchen 1"; the route regex allows word characters, slashes, backslashes and
            // spaces.
            string printerName = context.Request.PathInfo.Replace("/printers/test/", "");

            try
            {
                PrintByteArray.Print(printerName, Encoding.ASCII.GetBytes("TEST DRUCK"), "BlitzKasseBeleg");
                // A second job sends five line feeds (byte 10) followed by a two-byte escape
                // sequence.
                PrintByteArray.Print(printerName, new byte[] {10, 10, 10, 10, 10, 27, 105}, "BlitzKasseBeleg");
            }
            catch (Exception)
            {
            }

            // Print errors are swallowed above, so this reply is the same whether or not printing
            // worked.
            var json = JsonConvert.SerializeObject(printerName);

            context.Response.SendResponse(json);

            return context;
        }

        /// <summary>
        /// Gsts the get print requests.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/print")]
        public IHttpContext HandleGetPrintRequests(IHttpContext context)
        {
            String contents = context.Request.Payload;

            var request = JsonConvert.DeserializeObject<PrintRequest>(contents);

            // "@SysDefault" is resolved only when not on Linux; on Linux the placeholder is passed
            // to the printer unchanged.
            if (request.PrinterName.Equals("@SysDefault") && !SystemUtility.RunningOnLinux())
            {
                var query = new ObjectQuery(@"SELECT * FROM Win32_Printer");
                var searcher = new ManagementObjectSearcher(query);
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    // If no printer reports Default as true, the name stays "@SysDefault"; if
                    // several do, the last one enumerated wins.
                    if ((queryObj["Default"] as bool?) == true)
                    {
                        request.PrinterName = queryObj["Name"] as String;
                    }
                }
            }

            try
            {
                PrintByteArray.Print(request.PrinterName, request.Payload, "BlitzKasseBeleg");
            }
            catch (Exception x)
            {
                // Failures are only written to the console; the caller still gets the printer name
                // back.
                Console.WriteLine(x);
            }

            string json = JsonConvert.SerializeObject(request.PrinterName);
            context.Response.SendResponse(json);
            return context;
        }

        /// <summary>
        /// Gsts the get printer requests.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = @"/printers")]
        public IHttpContext HandleGetPrinterRequests(IHttpContext context)
        {
            List<Printer> printerList = new List<Printer>();

            //Check if we are running on Windows or Unix
            int p = (int)Environment.OSVersion.Platform;

            //Here we are running on Unix hence we shall exit from here
            if ((p == 4) || (p == 6) || (p == 128))
            {
                Console.WriteLine("Running on Unix");
                printerList.AddRange(PrintByteCollectionLinux.GetPrinterNames().Select(name => new Printer(name)));
            }

            //We are running on Windows continue to get list of printers
            else
            {
                ManagementScope oManagementScope = new ManagementScope(ManagementPath.DefaultPath);
                oManagementScope.Connect();


                SelectQuery sq = new SelectQuery();
                sq.QueryString = "SELECT * FROM Win32_Printer";

                ManagementObjectSearcher searcherPrinters = new ManagementObjectSearcher(oManagementScope, sq);

                ManagementObjectCollection coll = searcherPrinters.Get();
                foreach (ManagementObject printer in coll)
                {
                    // Only printers whose WMI Local property is true are listed; Convert.ToBoolean
                    // turns a null property into false, so such printers are skipped.
                    if (Convert.ToBoolean(printer["Local"]) == true)
                    {
                        printerList.Add(new Printer(printer["Name"].ToString()));
                    }
                }
            }

            String json = JsonConvert.SerializeObject(printerList);
            context.Response.SendResponse(json);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = @"/magnetic")]
        public IHttpContext HandleGetMagneticRequests(IHttpContext context)
        {
            // Whatever MagneticLockUtility returns is serialized as is, so a null value becomes
            // the JSON literal null.
            var magneticKey = MagneticLockUtility.GetConnectedKeyValue();

            string json = JsonConvert.SerializeObject(magneticKey);

            context.Response.SendResponse(json);
            return context;
        }

        #endregion
    }
}
