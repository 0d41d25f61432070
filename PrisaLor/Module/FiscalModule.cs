/*
 * Serves the fiscal settings views and the RKSV state and activation routes, reading and writing
 * the config in SessionDispatcher.SharedSession.CurrentConfig that every request shares. The
 * settings view model merges that config with an AES key pair, which comes from the stored config
 * once RKSV is in use and from a local service before that. Activation sends the posted values to
 * the signature service, copies each returned field into the shared config and persists it as a
 * settings parameter, marks RKSV as in use, and then requests, stores and prints a start receipt.
 * The order matters: the start receipt is signed with the config already updated by the activation
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PrisaLor.Extension;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Module;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using IxnoNo.Wrappers;
using Newtonsoft.Json;
using Nancy;
using HttpStatusCode = Nancy.HttpStatusCode;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;

namespace PrisaLor.Module
{
    public sealed class FiscalModule : NancyModule
    {
        /// <summary>
        /// Asks the local RKSV service to initialize and reads its JSON boolean reply; any
        /// exception, such as an unreachable service or unreadable reply, is caught and reported as
        /// false.
        /// </summary>
        private static bool RksvPresent()
        {
            var rksvPresent = false;

            try
            {
                using (var client = new WebClient())
                {
                    rksvPresent = JsonConvert.DeserializeObject<bool>(
                        client.DownloadString("http://localhost:8005/InitializeRksv"));
                }
            }
            catch (Exception)
            {
            }

            return rksvPresent;
        }

        /// <returns>KeyValuePair<Key, Checksum></returns>
        private static KeyValuePair<string, string> GetAesRksv()
        {
            KeyValuePair<string, string> pair;

            using (var client = new WebClient())
            {
                // Json.NET reads a KeyValuePair from a JSON object with Key and Value properties,
                // so the service reply must have that shape.
                pair = JsonConvert.DeserializeObject<KeyValuePair<string, string>>(
                    client.DownloadString("http://localhost:8005/GetAesRksv"));
            }

            return pair;
        }

        public FiscalModule()
        {
            Get("/FiscalSettings", _ =>
            {
                // The session id comes from the me query parameter with quotes and slashes
                // removed, for example "abc/" in quotes becomes abc.
                var sessionId = ((string) Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                // An empty session list and an unknown id both leave session null, which leads to
                // BadRequest below.
                var session = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // Only a known session whose user has the AccessToDeskIDs flag may open the view;
                // the user's setting flags are indexed by the enum's integer value.
                if (session == null || !session.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                    return HttpStatusCode.BadRequest;

                return View["FiscalSettings"];
            });
            
            Get("/InsikaSettings",_ => View["InsikaSettings"]);
            
            Get("/InsikaVm", _ => null);
            
            // GenerateRate.CheckRksv decides between the RKSV settings view and the License view.
            Get("/RksvSettings", _ => GenerateRate.CheckRksv() ? View["RksvSettings"] : View["License"]);

            // Returns the RKSV state for the settings page; settings stay editable only while the
            // module is not yet in use and the AES pair could be fetched.
            Get("/RksvSettingsVm", _ =>
            {
                var canChangeSettings = !SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule;

                RksvPresent();

                KeyValuePair<string, string> pair;

                // Once the module is in use, key and checksum come from the stored config;
                // otherwise they are fetched fresh from the local service.
                if (SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
                {
                    pair = new KeyValuePair<string, string>(SessionDispatcher.SharedSession.CurrentConfig.AesKey,
                        SessionDispatcher.SharedSession.CurrentConfig.AesChecksum);
                }
                else
                {
                    try
                    {
                        pair = GetAesRksv();
                    }
                    catch (Exception)
                    {
                        // When the fetch throws, a fixed pair of texts fills the key and checksum
                        // fields and editing is locked.
                        pair = new KeyValuePair<string, string>("SICHERHEITSEINHEIT AUSGEFALLEN",
                            "RKSV CHIP NICHT GEFUNDEN");
                        canChangeSettings = false;
                    }
                }

                // Most fields copy CurrentConfig one to one; LastDamagedReceiptSignature reads the
                // config's LastDamagedRecieptSignature property and TrainingMode reads
                // RksvTrainingMode.
                var rksvModel = new RksvModel
                {
                    UseRksvModule = SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule,
                    RksvConfigured = SessionDispatcher.SharedSession.CurrentConfig.RksvConfigured,
                    IsActive = SessionDispatcher.SharedSession.CurrentConfig.IsActive,
                    AesKey = pair.Key,
                    AesChecksum = pair.Value,
                    Cin = SessionDispatcher.SharedSession.CurrentConfig.Cin,
                    Certificate = SessionDispatcher.SharedSession.CurrentConfig.Certificate,
                    LastReceiptId = SessionDispatcher.SharedSession.CurrentConfig.LastReceiptId,
                    Pin = SessionDispatcher.SharedSession.CurrentConfig.Pin,
                    ReceiptPrefix = SessionDispatcher.SharedSession.CurrentConfig.ReceiptPrefix,
                    AwaitingCollectionReceipt =
                        SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt,
                    FirstDamagedReceiptSignature =
                        SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature,
                    LastDamagedReceiptSignature =
                        SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature,
                    Turnover = SessionDispatcher.SharedSession.CurrentConfig.Turnover,
                    Uid = SessionDispatcher.SharedSession.CurrentConfig.Uid,
                    DeviceDamagedStartDate = SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate,
                    RegisterName = SessionDispatcher.SharedSession.CurrentConfig.RegisterName,
                    LastSignature = SessionDispatcher.SharedSession.CurrentConfig.LastSignature,
                    StartReceiptPrinted = SessionDispatcher.SharedSession.CurrentConfig.StartReceiptPrinted,
                    TrainingMode = SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode,
                    AllowChanges = canChangeSettings
                };

                // Wrapped in an array, so the response carries a list with a single entry.
                return new[] {rksvModel};
            });

            // Binds the posted RksvModel and returns it as bound, with no further processing.
            Post("/GenerateFiscalChecksum", _ => this.Bind<RksvModel>());

            // Activation runs in three stages: the signature service call, copying and persisting
            // every returned value, then the start receipt.
            Post("/ActivateRksv", async _ =>
            {
                var activation = this.Bind<ActivateModel>();

                // In the wrapper, RegisterName travels as RegisterId and ReceiptPrefix as
                // ReceiptId.
                var response = RksvSignature.RksvInfoFromHttp(new ActivateRksvWrapper
                {
                    RegisterId = activation.RegisterName,
                    // ReSharper disable once StringLiteralTypo
                    AesKey = activation.AesKey,
                    // ReSharper disable once StringLiteralTypo
                    AesChecksum = activation.AesChecksum,
                    Pin = activation.Pin,
                    ReceiptId = activation.ReceiptPrefix
                }, "localhost");
                // Each value is set in memory first and then saved, so the running session and
                // stored settings agree; if a save throws, that field is set but not stored and
                // the fields after it keep their old values.
                SessionDispatcher.SharedSession.CurrentConfig.Cin = response.Cin;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RKSV_CIN", response.Cin.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.Pin = response.Pin;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RKSV_PIN", response.Pin.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.Uid = response.Uid;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RKSV_UID", response.Uid.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.Certificate = response.Certificate;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RKSV_CERTIFICATE", response.Certificate.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.AesKey = response.AesKey;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RKSV_AES_KEY", response.AesKey.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.AesChecksum = response.AesChecksum;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("RKSV_AES_CHECKSUM", response.AesChecksum.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.RegisterName = response.RegisterName;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_CASHBOX_ID",
                    response.RegisterName.ToString()));
                // Optional text fields fall back to an empty string instead of null, both in
                // memory and in the stored parameter.
                SessionDispatcher.SharedSession.CurrentConfig.LastSignature = response.LastSignature ?? "";
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_SIGNATURE",
                    response.LastSignature ?? ""));
                SessionDispatcher.SharedSession.CurrentConfig.ReceiptPrefix = response.ReceiptPrefix ?? "";
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_RECEIPT_PREFIX",
                    response.ReceiptPrefix ?? ""));
                SessionDispatcher.SharedSession.CurrentConfig.CertificatePublicKey = response.CertificatePublicKey;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "RKSV_CERTIFICATE_PUBLIC_KEY",
                    response.CertificatePublicKey.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.CertificateSerialNumber =
                    response.CertificateSerialNumber;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "RKSV_CERTIFICATE_SERIAL_NUMBER",
                    response.CertificateSerialNumber
                        .ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate =
                    response.DeviceDamagedStartDate ?? "";
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEVICE_DAMAGED_START_DATE",
                    response.DeviceDamagedStartDate ?? ""));
                SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature =
                    response.LastDamagedReceiptSignature ?? "";
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_DAMAGED_RECEIPT",
                    response.LastDamagedReceiptSignature ??
                    ""));
                SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature =
                    response.FirstDamagedReceiptSignature ?? "";
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_FIRST_DAMAGED_RECEIPT",
                    response.FirstDamagedReceiptSignature ??
                    ""));
                // These four flags mark the register as activated: RKSV in use, receipt counter
                // reset to 1, start receipt marked done and configuration complete; all are saved
                // before the start receipt is requested.
                SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule = true;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_RKSV", true.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.LastReceiptId = 1;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_RECEIPT_ID", 1.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.StartReceiptPrinted = true;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_START_RECEIPT_DONE", true.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.RksvConfigured = true; 
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_CONFIGURED", true.ToString()));

                // Requests the start receipt signature with the pair (2, five zero values) and the
                // config just updated by the activation response.
                var startReceipt = RksvSignature.RksvFromHttp(new KeyValuePair<int, long[]>(2, new long[5]),
                    SessionDispatcher.SharedSession.CurrentConfig, "localhost"); 

                // The start receipt is an empty paid order by personnel id 1; its order number and
                // date both take the current time in milliseconds since the epoch.
                var po = new PaidOrders
                {
                    Paid = true,
                    PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                    PersonnelId = 1,
                    PersonnelName = "Administrator",
                    ProductCount = 0,
                    ReceiptNumber = await ReceiptModule.GetNextReceiptNumber(),
                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                    MoneyGiven = 0f,
                    Comment = "Startbeleg laut RKSV"
                };

                // Only when the service returned an OCR code is the receipt stored and printed and
                // the last signature updated; otherwise the route still returns the activation
                // response.
                if (!string.IsNullOrWhiteSpace(startReceipt.OcrCode))
                {
                    po.ReceiptsSignature = startReceipt.OcrCode;
                    po.Comment = startReceipt.ReceiptSignature + "/*\\" + startReceipt.DepLogEntry + "/*\\" +
                                 startReceipt.SignLogEntry;

                    // MakeNewReceipt builds the receipt from the order and an empty product list
                    // before InsertReceipt stores it.
                    await ReceiptModule.InsertReceipt(await ReceiptModule.MakeNewReceipt(po,
                        new List<SoldProduct>()));

                    var toSend = await TemplateParser.SendStartReceipt(startReceipt.FiscalQr,
                        SessionDispatcher.SharedSession.CurrentConfig);
                    
                    // The start receipt's signature replaces the last signature saved earlier from
                    // the activation response.
                    SessionDispatcher.SharedSession.CurrentConfig.LastSignature = startReceipt.ReceiptSignature;
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_SIGNATURE",
                        SessionDispatcher.SharedSession.CurrentConfig.LastSignature));

                    // The print target is the WinHandle of the printer driver found by the
                    // config's DefaultPrinterId.
                    var request = new Containers.PrintRequest
                    {
                        Payload = toSend,
                        PrinterName = (await PrinterDriversModule.GetPrinterDriverById(
                            SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle
                    };
                    
                    HttpPrint.PrintToHttp(request, "localhost");
                }

                // The client receives the activation response, not the start receipt result.
                return Response.AsJson(response);
            });
        }
    }
}
