/*
 * Serves a device management page over HTTP through Nancy routes. The routes cover a gated view,
 * JSON view models built from the caller's address, a receipt image upload, test actions for the
 * customer display, cash drawer and printers, and a save action for device settings. The test,
 * drawer and print routes send a JSON PrintRequest to a helper service on port 8005 of the
 * caller's own host, so that machine must run it. The upload and save routes write each setting
 * through SettingsParameterModule and also copy it into
 * SessionDispatcher.SharedSession.CurrentConfig, so the in-memory config matches the stored value.
 * The view, upload and save routes check access before acting.
 */
using System;
using System.Linq;
using System.Net;
using PrisaLor.Containers;
using PrisaLor.Extension;
using PrisaLor.Model;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using Nancy;
using HttpStatusCode = Nancy.HttpStatusCode;
using Nancy.ModelBinding;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    /// <summary>
    /// Every route is registered in the constructor, and the class keeps no fields. Each handler
    /// therefore works only from its request and from static shared state such as
    /// SessionDispatcher.
    /// </summary>
    public sealed class DeviceManageModule : NancyModule
    {
        public DeviceManageModule()
        {
            // Returns the DeviceManager view only when the "me" query value names a live session
            // whose user has the AccessToDeskIDs setting switched on.
            Get("/DeviceManager", _ => { 
                
                // Double quotes and slashes are removed from the session id before it is compared.
                // For example, a value of "abc/" wrapped in quotes becomes abc.
                string sessionId = ((string)Request.Query["me"].Value).Replace("\"","").Replace("/","");
                // When no sessions exist, session is set to null without searching. Otherwise
                // string.Equals does an exact, case-sensitive ordinal match against each
                // SessionId.
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                // The user's settings are indexed by the enum value cast to int. An unknown
                // session or a switched-off flag gets a 400 response with an empty body.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                    return new Response { StatusCode = HttpStatusCode.BadRequest };
                return View["DeviceManager"];
            });

            // Returns a one-element array holding a model built from the caller's address. Any
            // exception is written to the console and null is returned instead of a model.
            Get<Response>("/DeviceManagerVm", _ =>
            {
                try
                {
                    // The array shape matches what SaveDeviceSettings returns, so a client can
                    // handle both responses the same way.
                    return Response.AsJson(new[]{new DeviceManagerModel(Request.UserHostAddress)});
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    return null;
                }
            });

            // Stores one uploaded image, records its web path as the receipt picture setting, and
            // returns that path as plain text.
            Post<string>("/UploadReceiptImage", async _ =>
            {
                // Without desk access, null is returned and no file is written.
                if (!SessionDispatcher.HasDeskAccess(this))
                    return null;
                // Single() throws unless the request carries exactly one file.
                var file = Request.Files.Single();
                // The extension is the text after the last dot, compared in lower case, so
                // logo.PNG is accepted. A name with no dot yields the whole name as its extension,
                // and that name is rejected.
                if (!new[] { "png", "jpg", "jpeg", "gif", "bmp" }.Contains(file.Name.Split('.').Last().ToLowerInvariant()))
                    return null;
                // The stored name is the current local time in epoch milliseconds, a dot, and the
                // original extension with its original casing. For example, photo.PNG becomes a
                // digits-only name ending in .PNG.
                var fileName = $"{DateUtility.ToMillisecondEpoch(DateTime.Now)}.{file.Name.Split('.').Last()}";
                // The file is written into the FenviZaImages folder under the user's Personal
                // folder. That folder is not created here, so it must already exist.
                using (var fileStream = System.IO.File.OpenWrite(
                    $"{Environment.GetFolderPath(Environment.SpecialFolder.Personal)}{System.IO.Path.DirectorySeparatorChar}FenviZaImages{System.IO.Path.DirectorySeparatorChar}{fileName}"))
                {
                    file.Value.CopyTo(fileStream);
                }

                // The setting stores the web path /user/images/<name>, not the disk path used
                // above.
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RECEIPT_PICTURE_SRC", $"/user/images/{fileName}"));

                // The shared config is updated as well, so code that reads CurrentConfig sees the
                // new picture without reloading settings.
                SessionDispatcher.SharedSession.CurrentConfig.ReceiptPictureUrl = $"/user/images/{fileName}";
                return SessionDispatcher.SharedSession.CurrentConfig.ReceiptPictureUrl;
            });

            // Returns only the printer list of a PortDataModel built for the caller's address.
            Get<WrappedPrinterName[]>("/PrinterPorts", _ => new PortDataModel(Request.UserHostAddress).Printers);

            Get<PortDataModel[]>("/PortDataVm", _ => [new PortDataModel(Request.UserHostAddress)]);

            // Sends two fixed text lines to the customer display named in the first bound model,
            // using that model's line size.
            Post<Response>("/TestCustomerDisplay", _ =>
            {
                var bind = this.Bind<DeviceManagerModel[]>();
                var greeting = new System.Collections.Generic.List<string>
                {
                    "Test Seite 123",
                    $"Test Seite 123"
                };
                // int.Parse throws if CustomerDisplayLineSize is empty or not a number. The JSON
                // body is whatever PrintToCustomerDisplay returns.
                return Response.AsJson(TemplateParser.PrintToCustomerDisplay(greeting, bind[0].CustomerDisplayName, int.Parse(bind[0].CustomerDisplayLineSize)));
            });
            
            // Tests the cash drawer on the first bound model's port. A port name containing COM
            // goes to the helper's serial drawer endpoint; any other name goes through the default
            // printer driver's commands.
            Post<Response>("/TestCashDrawer", async _ =>
            {
                var fromJson = this.Bind<DeviceManagerModel[]>();
                // Contains is case-sensitive. COM3 takes the serial path, but com3 falls through
                // to the printer path.
                if (fromJson[0].CashDrawerPort.Contains("COM"))
                {
                    // TestRequest
                    var request = new PrintRequest
                    {
                        PrinterName = fromJson[0].CashDrawerPort,
                        Payload = [],
                    };

                    // The IPv6 loopback "::1" is replaced with localhost because an unbracketed
                    // IPv6 literal cannot stand as a host in this URL. The request carries only
                    // the port name and an empty payload.
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create($"http://{Request.UserHostAddress.Replace("::1", "localhost")}:8005/SerialCashDrawer");
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";

                    // Writing to GetRequestStream sends the JSON body. The request has to be
                    // written before GetResponse is called below.
                    using (var streamWriter = new System.IO.StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(JsonConvert.SerializeObject(request));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // GetResponse throws a WebException for error status codes. A null response
                    // raises InvalidOperationException. The response body is read and discarded,
                    // and true is returned whatever it says.
                    using var streamReader = new System.IO.StreamReader((httpWebRequest.GetResponse() as HttpWebResponse)?.GetResponseStream() ?? throw new InvalidOperationException());
                    streamReader.ReadToEnd();
                  
                    return Response.AsJson(true);
                }
                // The driver comes from the default printer id in the shared config, not from the
                // port that was sent in the request.
                var printer = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
                
                // The payload is the init sequence twice and then the drawer-open sequence. For
                // example, a 2-byte init command and a 5-byte open command give a 9-byte payload.
                var initCommands = new System.Collections.Generic.List<byte>();
                initCommands.AddRange(printer.InitPrinterCommand);
                initCommands.AddRange(printer.InitPrinterCommand);
                initCommands.AddRange(printer.OpenCashDrawerCommand);

                // The target is the requested drawer port, while the bytes come from the default
                // printer's driver.
                var drawerRequest = new PrintRequest
                {
                    PrinterName = fromJson[0].CashDrawerPort,
                    Payload = initCommands.ToArray(),
                };

                // The raw bytes go to the helper's /print endpoint on the caller's host, with the
                // same loopback rewrite as above.
                var printWebRequest = (HttpWebRequest)WebRequest.Create(
                    $"http://{Request.UserHostAddress.Replace("::1", "localhost")}:8005/print");
                printWebRequest.ContentType = "application/json";
                printWebRequest.Method = "POST";

                using (var streamWriter = new System.IO.StreamWriter(printWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(JsonConvert.SerializeObject(drawerRequest));
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // As on the serial path, the reply is read to the end and ignored, and the route
                // answers true.
                using var printReader = new System.IO.StreamReader((printWebRequest.GetResponse() as HttpWebResponse)?.GetResponseStream() ?? throw new InvalidOperationException());
                printReader.ReadToEnd();
                
                return Response.AsJson(true);
            });
            
            // Prints three fixed lines, a bilingual heading and a German and an English
            // confirmation sentence, through TemplateParser.PrintText. The JSON body is the result
            // of that call.
            Post<Response>("/TestKdsPrinter", async _ =>
            {
                var bind = this.Bind<DeviceManagerModel[]>();
                var greeting = new System.Collections.Generic.List<string>();
                greeting.Add($"Test Seite / Test Page");
                greeting.Add($"Wenn Sie Diese information lesen können, wurde der Bondrucker richtig installiert");
                greeting.Add($"Your receipt printer is working properly if you are able to read this line");
                return Response.AsJson(await TemplateParser.PrintText(greeting));
            });
            
            Post<Response>("/TestKdsPrinter", async _ =>
            {
                var bind = this.Bind<DeviceManagerModel[]>();
                var greeting = new System.Collections.Generic.List<string>();
                greeting.Add($"Test Seite / Test Page");
                greeting.Add($"Wenn Sie Diese information lesen können, wurde der Bondrucker richtig installiert");
                greeting.Add($"Your receipt printer is working properly if you are able to read this line");
                return Response.AsJson(await TemplateParser.PrintText(greeting));
            });
            
            // Sends the raw test template to the one printer named in the bound
            // WrappedPrinterName. This route binds a single object, not an array.
            Post<Response>("/TestNetworkPrinter", _ =>
            {
                var fromJson = this.Bind<WrappedPrinterName>();
                var request = new PrintRequest
                {
                    PrinterName = fromJson.PrinterName
                };
                
                // If the template cannot be built, the error is logged and Payload keeps its
                // default. The request is still sent.
                try
                {
                    request.Payload = TemplateParser.GetRawTestTemplate();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

                Console.WriteLine(Request.UserHostAddress);
                
                // The helper URL is built from the caller's address, with the same ::1 to
                // localhost rewrite as the drawer route.
                var url = $"http://{Request.UserHostAddress.Replace("::1", "localhost")}:8005/print";

                // result ends up as either the helper's response body or the text of the
                // exception. In both cases it goes back as a JSON string rather than as an error
                // status.
                var result = string.Empty;
                try
                {
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                    httpWebRequest.ContentType = "application/json";
                    httpWebRequest.Method = "POST";

                    using (var streamWriter = new System.IO.StreamWriter(httpWebRequest.GetRequestStream()))
                    {
                        streamWriter.Write(JsonConvert.SerializeObject(request));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }

                    // With no null check here, a null response makes StreamReader throw, and the
                    // catch below turns that into result text.
                    using var streamReader = new System.IO.StreamReader((httpWebRequest.GetResponse() as HttpWebResponse)?.GetResponseStream());
                    result = streamReader.ReadToEnd();
                }
                catch (Exception e)
                {
                    result = e.ToString();
                }

                return Response.AsJson(result);
            });

            // Returns the raw test template bytes as JSON without printing them.
            Get<Response>("/TestPrinter", _ => Response.AsJson(TemplateParser.GetRawTestTemplate()));

            // Saves device settings for callers with desk access. It updates the matching printer
            // drivers, then writes each setting to storage and to the shared config, logs the
            // changes, and returns a freshly built model.
            Post<DeviceManagerModel[]>("/SaveDeviceSettings", async _ => { 

                if (!SessionDispatcher.HasDeskAccess(this))
                    return null;
                // The body is read by hand, decoded as UTF-8 and deserialized as one
                // DeviceManagerModel, not as the array the test routes bind.
                var requestStream = Request.Body;
                var streamLength = (int)requestStream.Length;
                var bytesIn = new byte[streamLength];
                requestStream.Read(bytesIn, 0, streamLength);
                var dataString = System.Text.Encoding.UTF8.GetString(bytesIn);
                var fromJson = JsonConvert.DeserializeObject<DeviceManagerModel>(dataString);

                // All drivers are loaded once. Each installed printer is then matched to a driver
                // by id.
                var printers = await PrinterDriversModule.GetAllPrinterDrivers();
                foreach (var wrapped in fromJson.InstalledPrinters)
                {
                    // Entries with the default id are skipped. An id that matches no loaded driver
                    // is skipped without any message.
                    if(wrapped.PrinterId != default)
                    {
                        var driver = printers.FirstOrDefault(x => x.Id == wrapped.PrinterId);
                        if (driver != null)
                        {
                            // This snapshot is taken before the fields are changed, so the log
                            // entry can hold both the old and the new driver values.
                            var printerDriverValues = driver.ToString();
                            
                            driver.WinHandle = wrapped.PrinterHandle;
                            driver.IpAdress = wrapped.PrinterIp;
                            driver.Port = wrapped.PrinterPort;
                            await PrinterDriversModule.SavePrinterDriver(driver);

                            var changedPrinterDriverValues = driver.ToString();
                            
                            // Each updated driver gets its own OFFICE_DEVICES log entry with entry
                            // type 120.
                            LogModule.SaveLog(new LogEntry
                            {
                                Comment = "OFFICE_DEVICES",
                                EntryType = "120",
                                OriginalValue = printerDriverValues,
                                ChangedValue = changedPrinterDriverValues
                            });

                        }
                    }
                }

                // Each block below follows the same three steps: persist the setting, append its
                // value after a space to settingsValues, and copy it into the shared config. If a
                // save throws, the settings before it stay stored and copied, and the ones after
                // it are not applied.
                var settingsValues = string.Empty;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("KDS_PRINTER_HANDLE", fromJson.KdsPrinterHandle));
                settingsValues += $" {fromJson.KdsPrinterHandle}";
                SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle = fromJson.KdsPrinterHandle;

                // Booleans are stored as their ToString text, True or False.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_TSE_QR", fromJson.PrintTseQr.ToString()));
                settingsValues += $" {fromJson.PrintTseQr}";
                SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr = fromJson.PrintTseQr;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RING_BUZZER_ON_SENT_BALANCE", fromJson.RingBuzzerOnSentBalance.ToString()));
                settingsValues += $" {fromJson.RingBuzzerOnSentBalance}";
                SessionDispatcher.SharedSession.CurrentConfig.RingBuzzerOnSentBalance = fromJson.RingBuzzerOnSentBalance;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_OLD_LEVEL_SELECTOR", fromJson.UseOldLevelSelector.ToString()));
                settingsValues += $" {fromJson.UseOldLevelSelector}";
                SessionDispatcher.SharedSession.CurrentConfig.UseOldLevelSelector = fromJson.UseOldLevelSelector;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DRAWER_PULL_PRINTER_HANDLE", fromJson.DrawerPullPrinter));
                settingsValues += $" {fromJson.DrawerPullPrinter}";
                SessionDispatcher.SharedSession.CurrentConfig.DrawerPullPrinter = fromJson.DrawerPullPrinter;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("EC_TERMINAL_PORT", fromJson.ZvtPort));
                settingsValues += $" {fromJson.ZvtPort}";
                SessionDispatcher.SharedSession.CurrentConfig.EcTerminalPort = fromJson.ZvtPort;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_ZVT_TERMINAL", fromJson.EnableZvt.ToString()));
                settingsValues += $" {fromJson.EnableZvt}";
                SessionDispatcher.SharedSession.CurrentConfig.UseZvtTerminal = fromJson.EnableZvt;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_DRAWER_PULL_PRINTER_HANDLE", fromJson.UseDrawerPullPrinter.ToString()));
                settingsValues += $" {fromJson.UseDrawerPullPrinter}";
                SessionDispatcher.SharedSession.CurrentConfig.UseDrawerPullPrinter = fromJson.UseDrawerPullPrinter;

                // Fields read with plain ToString() must not be null. Fields read with
                // ?.ToString() may be null, and null is then stored.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("CUSTOMER_DISPLAY_HANDLE", fromJson.CustomerDisplayName.ToString()));
                settingsValues += $" {fromJson.CustomerDisplayName}";
                SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayHandle = fromJson.CustomerDisplayName;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("CUSTOMER_DISPLAY_CHARS_PRO_LINE", fromJson.CustomerDisplayLineSize?.ToString()));
                settingsValues += $" {fromJson.CustomerDisplayLineSize}";
                // The stored setting keeps the raw text, but the config needs an int. Empty or
                // whitespace text becomes 0, "20" becomes 20, and non-numeric text makes int.Parse
                // throw.
                SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayCharsProLine = string.IsNullOrWhiteSpace(fromJson.CustomerDisplayLineSize) ? 0 : int.Parse(fromJson.CustomerDisplayLineSize);

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("CUSTOMER_DISPLAY_START_MESSAGE", fromJson.CustomerDisplayGreeting.ToString()));
                settingsValues += $" {fromJson.CustomerDisplayGreeting}";
                SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayStartMessage = fromJson.CustomerDisplayGreeting;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("CASH_DRAWER_PORT", fromJson.CashDrawerPort.ToString()));
                settingsValues += $" {fromJson.CashDrawerPort}";
                SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort = fromJson.CashDrawerPort;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_MAGNETIC_KEY", fromJson.UseMagneticKey.ToString()));
                settingsValues += $" {fromJson.UseMagneticKey}";
                SessionDispatcher.SharedSession.CurrentConfig.UseMagneticKey = fromJson.UseMagneticKey;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_TCP_CUSTOMER_DISPLAY", fromJson.UseTcpCustomerDisplay.ToString()));
                settingsValues += $" {fromJson.UseTcpCustomerDisplay}";
                SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay = fromJson.UseTcpCustomerDisplay;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TCP_CUSTOMER_DISPLAY_HOST", fromJson.TcpCustomerDisplayHost.ToString()));
                settingsValues += $" {fromJson.TcpCustomerDisplayHost}";
                SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayHost = fromJson.TcpCustomerDisplayHost;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TCP_CUSTOMER_DISPLAY_PORT", fromJson.TcpCustomerDisplayPort?.ToString()));
                settingsValues += $" {fromJson.TcpCustomerDisplayPort}";
                // Only null or empty text becomes 0 here, so text made of spaces reaches
                // int.Parse.
                SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort = string.IsNullOrEmpty(fromJson.TcpCustomerDisplayPort)? 0 : int.Parse(fromJson.TcpCustomerDisplayPort);
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_TCP_CAMERA_CONTROLLER", fromJson.UseTcpCammeraController.ToString()));
                settingsValues += $" {fromJson.UseTcpCammeraController}";
                SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController = fromJson.UseTcpCammeraController;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TCP_CAMERA_CONTROLLER_HOST", fromJson.TcpCameraControllerHost.ToString()));
                settingsValues += $" {fromJson.TcpCameraControllerHost}";
                SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerHost = fromJson.TcpCameraControllerHost;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TCP_CAMERA_CONTROLLER_PORT", fromJson.TcpCameraControllerPort?.ToString()));
                settingsValues += $" {fromJson.TcpCameraControllerPort}";
                // Follows the same rule as the line size: whitespace becomes 0, and any other text
                // must parse as an int.
                SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort = string.IsNullOrWhiteSpace(fromJson.TcpCameraControllerPort) ? 0 : int.Parse(fromJson.TcpCameraControllerPort);
 
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_TCP_ORDER_STATUS_DISPLAY", fromJson.UseTcpOrderStatusDisplay.ToString()));
                settingsValues += $" {fromJson.UseTcpOrderStatusDisplay}";
                SessionDispatcher.SharedSession.CurrentConfig.UseTcpOrderStatusDisplay = fromJson.UseTcpOrderStatusDisplay;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TCP_ORDER_STATUS_DISPLAY_HOST", fromJson.TcpOrderStatusDisplayHost.ToString()));
                settingsValues += $" {fromJson.TcpOrderStatusDisplayHost}";
                SessionDispatcher.SharedSession.CurrentConfig.TcpOrderStatusDisplayHost = fromJson.TcpOrderStatusDisplayHost;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("TCP_ORDER_STATUS_DISPLAY_PORT", fromJson.TcpOrderStatusDisplayPort?.ToString()));
                settingsValues += $" {fromJson.TcpOrderStatusDisplayPort}";
                SessionDispatcher.SharedSession.CurrentConfig.TcpOrderStatusDisplayPort = string.IsNullOrWhiteSpace(fromJson.TcpOrderStatusDisplayPort) ? 0 : int.Parse(fromJson.TcpOrderStatusDisplayPort);
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_RECEIPT_LOGO", fromJson.PrintReceiptPicture.ToString()));
                settingsValues += $" {fromJson.PrintReceiptPicture}";
                SessionDispatcher.SharedSession.CurrentConfig.PrintReceiptPicture = fromJson.PrintReceiptPicture;
                
                // Baud rate and stop bits are stored and copied as the strings received, with no
                // parsing.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("ZVT_BAUD", fromJson.ZvtBaud));
                settingsValues += $" {fromJson.ZvtBaud}";
                SessionDispatcher.SharedSession.CurrentConfig.ZvtBaud = fromJson.ZvtBaud;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("ZVT_STOP_BITS", fromJson.ZvtStopBits));
                settingsValues += $" {fromJson.ZvtStopBits}";
                SessionDispatcher.SharedSession.CurrentConfig.ZvtStopBits = fromJson.ZvtStopBits;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("ZVT_REGISTRATION_REQUIRED", fromJson.ZvtRegistrationRequired.ToString()));
                settingsValues += $" {fromJson.ZvtRegistrationRequired}";
                SessionDispatcher.SharedSession.CurrentConfig.ZvtRegistrationRequired = fromJson.ZvtRegistrationRequired;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("NETWORK_ZVT", fromJson.NetworkZvt.ToString()));
                settingsValues += $" {fromJson.NetworkZvt}";
                SessionDispatcher.SharedSession.CurrentConfig.NetworkZvt = fromJson.NetworkZvt;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("ZVT_EMBEDDED_TERMINAL", fromJson.ZvtEmbeddedTerminal.ToString()));
                settingsValues += $" {fromJson.ZvtEmbeddedTerminal}";
                SessionDispatcher.SharedSession.CurrentConfig.ZvtEmbeddedTerminal = fromJson.ZvtEmbeddedTerminal;
                
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("ZVT_IP_ADDRESS", fromJson.ZvtIpAddress));
                settingsValues += $" {fromJson.ZvtIpAddress}";
                SessionDispatcher.SharedSession.CurrentConfig.ZvtIpAddress = fromJson.ZvtIpAddress;
                
                // ZvtNetworkPort is stored as text but copied into the config as the bound value,
                // without any conversion.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("ZVT_NETWORK_PORT", fromJson.ZvtNetworkPort.ToString()));
                settingsValues += $" {fromJson.ZvtNetworkPort}";
                SessionDispatcher.SharedSession.CurrentConfig.ZvtNetworkPort = fromJson.ZvtNetworkPort;

                // One OFFICE_SETTINGS entry holds every saved value in the order the settings were
                // written. There is no record of earlier values, so VOID stands in as the
                // original.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_SETTINGS",
                    EntryType = "120",
                    OriginalValue = "VOID",
                    ChangedValue = settingsValues
                });
                
                // The returned model is built again from the caller's address. If building it
                // fails, the error is logged and null is returned.
                try {
                    return new[]{new DeviceManagerModel(Request.UserHostAddress)};
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    return null;
                }
            });
        }
    }
}
