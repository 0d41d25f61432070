/*
 * Exposes HTTP routes for point-of-sale devices on the calling client: customer display messages,
 * a cash drawer and raw text printing. The display routes build a PrintRequest for the configured
 * customer display handle, POST it as JSON to port 8005 on the host that made the request, and
 * then log the action. Raw text goes to the system default printer through HttpPrint, and the
 * drawer is opened through the device module. Every device route builds its target from
 * Request.UserHostAddress, so the device server is expected on the same machine as the caller. Two
 * routes only answer 200 and do nothing else.
 */
using Nancy;
using HttpStatusCode = Nancy.HttpStatusCode;
using Nancy.ModelBinding;
using System;
using System.IO;
using System.Net;
using System.Text;
using PrisaLor.Containers;
using PrisaLor.Extension;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    public sealed class DeviceServiceModule : NancyModule
    {
        public DeviceServiceModule()
        {
            // Sends the fixed greeting template to the customer display and returns JSON true once
            // the device server has answered. A transport failure or an HTTP error status surfaces
            // as an exception from GetResponse, not as a false result.
            Get<Response>("/PrintCustomerDisplayGreeting", _ =>
            {
                var printRequest = new PrintRequest
                {
                    PrinterName = SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayHandle,
                    Payload = TemplateParser.PrintToCustomerDisplayGreeting()
                };

                var webRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") + ":8005/print");
                webRequest.ContentType = "application/json";
                webRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(printRequest));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // The reply body is read only to complete the exchange and is then discarded. A
                // null response stream is turned into an InvalidOperationException.
                using (var streamReader = new StreamReader(webRequest.GetResponse().GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }

                // The log entry is written only after the display call returned without throwing,
                // and it records which message was shown.
                LogModule.SaveLog(new IxnoNo.LogEntry()
                {
                    Comment = "DEVICE_CUSTOMER-DISPLAY",
                    EntryType = "110",
                    OriginalValue = "",
                    ChangedValue = "GREETING"
                });

                return Response.AsJson(true);
            });
            
            // Same flow as the greeting route, but it uses the closed template and logs CLOSED.
            Get<Response>("/PrintCustomerDisplayClosed", _ =>
            {
                var printRequest = new PrintRequest
                {
                    PrinterName = SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayHandle,
                    Payload = TemplateParser.PrintToCustomerDisplayClosed()
                };

                var webRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") + ":8005/print");
                webRequest.ContentType = "application/json";
                webRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(printRequest));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                using (var streamReader = new StreamReader(webRequest.GetResponse().GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }

                LogModule.SaveLog(new IxnoNo.LogEntry()
                {
                    Comment = "DEVICE_CUSTOMER-DISPLAY",
                    EntryType = "110",
                    OriginalValue = "",
                    ChangedValue = "CLOSED"
                });

                return Response.AsJson(true);
            });

            // The lambda returns the value of the assignment, HttpStatusCode.OK, so the route
            // answers 200 and the Response object it creates is discarded.
            Get<HttpStatusCode>("/ConfirmEndpoint", _ => new Response().StatusCode = HttpStatusCode.OK);
            
            // Answers 200 without reading the posted body.
            Post<HttpStatusCode>("/ProcessBarcode", _ => new Response().StatusCode = HttpStatusCode.OK);

            Post<Response>("/PrintToCustomer", _ =>
            {
                // The body is bound as a list of display lines, and the configured display prefix
                // is passed to the template with it. The first line is logged below, so an empty
                // list makes payload[0] throw after the display has already been sent the print.
                var payload = this.Bind<System.Collections.Generic.List<string>>();

                var printRequest = new PrintRequest
                {
                    PrinterName = SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayHandle,
                    Payload = TemplateParser.PrintToCustomerDisplay(payload, SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayPrefix)
                };

                var webRequest = (HttpWebRequest)WebRequest.Create("http://" + Request.UserHostAddress.Replace("::1", "localhost") + ":8005/print");
                webRequest.ContentType = "application/json";
                webRequest.Method = "POST";

                using (var streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(printRequest));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                using (var streamReader = new StreamReader(webRequest.GetResponse().GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    streamReader.ReadToEnd();
                }
                
                LogModule.SaveLog(new IxnoNo.LogEntry()
                {
                    Comment = "DEVICE_CUSTOMER-DISPLAY",
                    EntryType = "110",
                    OriginalValue = "",
                    ChangedValue = payload[0].ToString()
                });

                return Response.AsJson(true);
            });

            Get<Response>("/OpenCashDrawer", async _ =>
            {
                // The entry is logged before the drawer call, so it is written even if opening
                // fails or throws.
                LogModule.SaveLog(new IxnoNo.LogEntry()
                {
                    Comment = "DEVICE_CASH-DRAWER",
                    EntryType = "110",
                    OriginalValue = "",
                    ChangedValue = "OPEN"
                });
                
                // Whatever the device module returns for this host is serialised as the JSON
                // response.
                return Response.AsJson(await ApplicationModule.DeviceModule.OpenCashDrawer(Request.UserHostAddress.Replace("::1", "localhost")));
            });

            Post<Response>("/PrintRawText", async _ =>
            {
                var bodyStream = Request.Body;
                var bodyLength = (int) bodyStream.Length;
                var body = new byte[bodyLength];
                bodyStream.Read(body, 0, bodyLength);
                // The posted bytes are decoded as UTF-8 text.
                var postedString = Encoding.UTF8.GetString(body);

                var defaultPrinterDriver = await PrinterDriversModule.GetPrinterDriverById(StaticHelpers.StaticConfig.DefaultPrinterId);
                // Lines are split on CRLF, CR or LF, and CRLF is tried first so it counts as one
                // break: "A\r\nB\nC" gives ["A","B","C"]. The driver of the configured default
                // printer shapes the raw template.
                var printTemplate = TemplateParser.GetRawPrint(System.Text.RegularExpressions.Regex.Split(postedString, "\r\n|\r|\n"), defaultPrinterDriver);
                
                // Unlike the display routes, this one targets the "@SysDefault" printer name and
                // sends through HttpPrint rather than an inline request. It writes no log entry.
                var printRequest = new PrintRequest()
                {
                    PrinterName = "@SysDefault",
                    Payload = printTemplate
                };

                var isPrintSuccessful = HttpPrint.PrintToHttp(printRequest, Request.UserHostAddress.Replace("::1", "localhost"));

                return Response.AsJson(isPrintSuccessful);
            });
        }
    }
}
