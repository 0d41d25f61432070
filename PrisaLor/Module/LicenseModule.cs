/*
 * Serves a license page and its data, and takes activation requests for the configured software
 * edition and a fixed set of add-on features. Each time the module is constructed it sets
 * Program.Active, either from the installed cash register license or from a 30-day trial whose
 * start is kept in the DEMO_STAMP settings parameter. It then fills LicenseData with one
 * KeyWrapper row per feature and reports the first row's Version to the license server. The POST
 * routes switch on the Version code a client sends. Edition codes that activate successfully
 * persist IS_ACTIVATED and set both Program.Active and CurrentConfig.IsActivated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using PrisaLor.Model;
using PrisaLor.Utility;
using static PrisaLor.Utility.GenerateRate;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    /// <summary>
    /// Reads and writes shared state: Program.Active, SessionDispatcher.SharedSession.CurrentConfig
    /// and the settings store. LicenseData belongs to the instance and is filled only in the
    /// constructor, so the route lambdas see the rows as they stood when that instance was built.
    /// </summary>
    public sealed class LicenseModule : NancyModule
    {
        /// <summary>
        /// Decides whether the trial is still running. A stored DEMO_STAMP is converted to a date
        /// and compared with now plus a 30-day window. A missing stamp starts the trial by storing
        /// the current time. Every failure path yields false rather than an exception, because the
        /// constructor reads the result synchronously through .Result.
        /// </summary>
        private async Task<bool> CheckDemoAsync()
        {
            long demoStamp = 0;
            try
            {
                // A missing parameter or a non-numeric value makes the parse throw. The catch then
                // leaves the stamp at 0, and the code below treats 0 as "no trial started yet".
                demoStamp = long.Parse(await SettingsParameterModule.GetSettingsParameterValueByName("DEMO_STAMP"));
            }
            catch (Exception ex)
            {
                demoStamp = 0;
            }

            try
            {
                // A nonzero stamp means a trial was already recorded, so only its age is checked.
                // It is not rewritten.
                if (demoStamp != 0)
                {
                    try
                    {
                        var expirationTime = LorsaLio.Utility.DateUtility.ConvertFromUnixTimestamp(demoStamp);
                        // Example: with a stamp taken on day D, a check on day D+29 gives D+30 >
                        // now, so the result is true. From the same time of day on D+30 onward it
                        // is false. DateTime.Now is local time, so the boundary follows the
                        // machine clock.
                        return expirationTime.AddDays(30) > DateTime.Now;
                    }
                    catch (Exception exception)
                    {
                        // A stamp that cannot be converted ends the trial instead of resetting it.
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // This is the first run with no stamp. The current time is stored as a
                        // millisecond epoch, and on later calls the stored value goes through the
                        // nonzero branch above.
                        demoStamp = DateUtility.ToMillisecondEpoch(DateTime.Now);
                        await SettingsParameterModule.SaveSettingsParameter(new IxnoNo.SettingsParameter("DEMO_STAMP", demoStamp.ToString()));
                        // The first call always grants the trial once the stamp is saved.
                        return true;
                    }
                    catch
                    {
                        // If the stamp cannot be saved, the trial is not granted on this call.
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                // This catches anything not already handled by the inner blocks, so the method
                // never throws to its caller.
                return false;
            }
        }

        /// <summary>
        /// Rows in display order: at most one edition row, then six add-on rows that are always
        /// appended. Index 0 is read by both phone-home requests as the version to report. The
        /// whole list is returned by /LicenseVm.
        /// </summary>
        private List<KeyWrapper> LicenseData { get; set; } = new List<KeyWrapper>();

        /// <summary>
        /// Sends a GET to the configured license server with the cash register key and the Version
        /// of the first LicenseData row. It only writes the response body to the console. It must
        /// run after LicenseData has rows, or the index read fails.
        /// </summary>
        public void PhoneHome()
        {
            // With server setting S, key K and a first row whose Version is "10", the request
            // targets S followed by the fixed path and "?code=K&frmVersion=10". If no edition
            // matched, the first row is the terminal row, and its Version is null when that
            // feature is active, leaving frmVersion empty.
            HttpWebRequest request =
                (HttpWebRequest) WebRequest.Create(
                    Program.Settings.LicenseServer + "/BLGEN/actions/logCustomerOnlineVisitServiceAction.php?code=" +
                    GenerateRate.CashRegisterKey() + "&frmVersion=" + LicenseData[0].Version);
            request.ContentType = "application/json";
            request.Method = "GET";
            // GetResponse is synchronous and blocks the constructor. It throws WebException on
            // network errors and error status codes, and the constructor's catch absorbs that.
            var httpResponse = (HttpWebResponse) request.GetResponse();
            // A null response stream becomes an InvalidOperationException instead of an
            // ArgumentNullException from StreamReader.
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream() ?? throw new InvalidOperationException()))
            {
                var result = streamReader.ReadToEnd();
                Console.WriteLine(result);
            }
        }

        /// <summary>
        /// The steps run in this order: set Program.Active and add the edition row, append the six
        /// add-on rows, call PhoneHome, then register the routes. PhoneHome depends on the rows
        /// being present. Activation routes switch on the same Version codes that the unlicensed
        /// rows carry.
        /// </summary>
        public LicenseModule()
        {
            // The installed cash register license passes, so Program.Active is set directly and
            // the trial is never consulted. Rows in this branch carry Key "AKTIV" and Inactive =
            // true, and the client gets no activation key.
            if (GenerateRate.CheckCashRegister())
            {
                Program.Active = true;
                // Each edition test is an independent, case-sensitive comparison against a
                // distinct literal, so at most one row is added. An unknown edition adds none,
                // which makes the terminal row index 0.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("ExKaHaNe"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = "AKTIV", Inactive = true, Version = "7", Moniker = "ExpressKasse Handel Net"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("ExKaHaNe2"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = "AKTIV", Inactive = true, Version = "6", Moniker = "ExpressKasse Handel Net 2"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroL"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "10", Moniker = "Restaurant L" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroLe"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = "AKTIV", Inactive = true, Version = "21", Moniker = "Restaurant LxL"
                    });
                }

                // "GastroZ" gets the same Version "10" and Moniker as "GastroL", so both appear
                // identically in the list and both use case 10 for activation.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroZ"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = "AKTIV", Inactive = true, Version = "10", Moniker = "Restaurant L"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroM"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "9", Moniker = "Restaurant M" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroS"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "8", Moniker = "Restaurant S" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroExpress"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = "AKTIV", Inactive = true, Version = "9", Moniker = "Express Gastro 2"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("HandelM"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "19", Moniker = "Handel M" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseHandel"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = "AKTIV", Inactive = true, Version = "19", Moniker = "TaxKasse Handel"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("HandelJ"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "19", Moniker = "Handel J" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseL"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "10", Moniker = "TaxKasse L" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseJ"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "19", Moniker = "TaxKasse J" });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseM"))
                {
                    LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Version = "9", Moniker = "TaxKasse M" });
                }
            }
            else
            {
                // Without a license, Program.Active depends only on the trial. The .Result blocks
                // until the settings read and any save finish. Example: on a fresh install the
                // stamp is saved and Program.Active becomes true; thirty days later it becomes
                // false.
                Program.Active = CheckDemoAsync().Result;
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("ExKaHaNe"))
                {
                    // Unlicensed rows carry the generated cash register key, Inactive = false and
                    // empty ClientId, InvoiceId and Serial. Their Version matches a case in
                    // /activateClient, so a posted "7" is handled by case 7.
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "7", Moniker = "ExpressKasse Handel Net"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("ExKaHaNe2"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "6", Moniker = "ExpressKasse Handel Net 2"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroL"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "10", Moniker = "Restaurant L"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroLe"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "21", Moniker = "Restaurant LxL"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroZ"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "10", Moniker = "Restaurant L"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroM"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "9", Moniker = "Restaurant M"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroS"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "8", Moniker = "Restaurant S"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("GastroExpress"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "9", Moniker = "Express Gastro 2"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("HandelM"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "19", Moniker = "Handel M"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("HandelJ"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "19", Moniker = "Handel J"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseHandel"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "19", Moniker = "TaxKasse Handel"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseL"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "10", Moniker = "TaxKasse L"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseJ"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "19", Moniker = "TaxKasse J"
                    });
                }

                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseM"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "9", Moniker = "TaxKasse M"
                    });
                }

                // "TaxKasseS" has a row only in this branch, with Version "8", the same code that
                // "GastroS" uses.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.Equals("TaxKasseS"))
                {
                    LicenseData.Add(new KeyWrapper
                    {
                        Key = GenerateRate.CashRegisterKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                        Serial = string.Empty, Version = "8", Moniker = "TaxKasse S"
                    });
                }
            }

            // The add-on rows from here on are appended whichever branch ran above. Each pairs a
            // GenerateRate check with the matching key method, and its Version code matches the
            // corresponding activation case.
            if (GenerateRate.CheckZvtTerminal())
            {
                // Rows for active add-ons set no Version, so a client sending one of these rows
                // back has nothing to parse.
                LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Moniker = "ZVT - Terminalanbindung" });
            }
            else
            {
                LicenseData.Add(new KeyWrapper
                {
                    Key = GenerateRate.ZvtTerminalKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                    Serial = string.Empty, Version = "16", Moniker = "ZVT - Terminalanbindung"
                });
            }

            // This is called with "" here and in both activation routes when testing the installed
            // state. The activation routes also pass the posted serial to the same method.
            if (GenerateRate.CheckKds(""))
            {
                LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Moniker = "Küchendisplay" });
            }
            else
            {
                LicenseData.Add(new KeyWrapper
                {
                    Key = GenerateRate.KdsKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                    Serial = string.Empty, Version = "12", Moniker = "Küchendisplay"
                });
            }

            if (GenerateRate.CheckRksv())
            {
                LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Moniker = "RKSV" });
            }
            else
            {
                LicenseData.Add(new KeyWrapper
                {
                    Key = GenerateRate.RksvKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                    Serial = string.Empty, Version = "11", Moniker = "RKSV"
                });
            }

            if (GenerateRate.CheckInsika())
            {
                LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Moniker = "TSE" });
            }
            else
            {
                LicenseData.Add(new KeyWrapper
                {
                    Key = GenerateRate.InsikaKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                    Serial = string.Empty, Version = "13", Moniker = "TSE"
                });
            }

            // The online check gets null for both identifiers and blocks the constructor through
            // .Result until it completes. Any exception it raises is not caught here.
            if (InternetLicenseCheckup.CheckDatevLicenseAsync(null, null).Result)
            {
                // This row is the only one with no Moniker. ClientId holds a fixed label, and
                // InvoiceId holds the expiry date from CurrentConfig, converted from a millisecond
                // epoch and printed in the current culture's short date format.
                LicenseData.Add(new KeyWrapper
                {
                    Key = "AKTIV", ClientId = "AKTIV BIS",
                    InvoiceId = DateUtility.FromMillisecondEpoch(new DateTime(), SessionDispatcher.SharedSession.CurrentConfig.DatevExpirationDate)
                        .ToShortDateString(),
                    Inactive = true
                });
            }
            else
            {
                // Version "22" sends a posted row to case 22 of /activateClient, which repeats
                // this online check with the posted ClientId and InvoiceId.
                LicenseData.Add(new KeyWrapper
                {
                    Key = GenerateRate.DatevKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                    Serial = string.Empty, Version = "22", Moniker = "Datev Export"
                });
            }

            if (GenerateRate.CheckPriceChecker())
            {
                LicenseData.Add(new KeyWrapper { Key = "AKTIV", Inactive = true, Moniker = "PriceChecker" });
            }
            else
            {
                // The Version "28" row is appended last, so it is the final element of the
                // /LicenseVm array.
                LicenseData.Add(new KeyWrapper
                {
                    Key = GenerateRate.PriceCheckerKey(), Inactive = false, ClientId = string.Empty, InvoiceId = string.Empty,
                    Serial = string.Empty, Version = "28", Moniker = "PriceChecker"
                });
            }

            // The six add-on rows are always present by now, so LicenseData[0] exists. Any network
            // or server failure is swallowed so that route registration below still happens.
            try
            {
                PhoneHome();
            }
            catch (Exception ex)
            {
            }

            // Repeats the PhoneHome request on demand and parses the body as PhoneHomeResponse. It
            // returns true only if both succeed, and otherwise the exception reaches Nancy.
            Get("/PhoneHome", param =>
            {
                var request =
                    (HttpWebRequest) WebRequest.Create(Program.Settings.LicenseServer + "/BLGEN/actions/logCustomerOnlineVisitServiceAction.php?code="
                                                       + GenerateRate.CashRegisterKey() + "&frmVersion=" + LicenseData[0].Version);
                request.ContentType = "application/json";
                request.Method = "GET";
                var httpResponse = (HttpWebResponse) request.GetResponse();
                string result;
                using (var streamReader = new StreamReader(httpResponse.GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    result = streamReader.ReadToEnd();
                }

                var responseJson = JsonConvert.DeserializeObject<PhoneHomeResponse>(result);
                return true;
            });

            // Renders the view named "License". That view is presumably fed by the JSON routes
            // below.
            Get("/License", param => { return View["License"]; });

            // Serializes the rows built in the constructor, in list order, as a JSON array.
            Get("/LicenseVm", param => { return Response.AsJson(LicenseData.ToArray()); });

            // Reports Program.Active as the constructor or a successful edition activation last
            // set it.
            Get("/IsActivated", param => { return Response.AsJson(Program.Active); });

            // Returns the same key that is sent as the code parameter when phoning home.
            Get("/GetSoftwareKey", param => { return Response.AsJson(GenerateRate.CashRegisterKey()); });

            // Binds the request body to a KeyWrapper and dispatches on its Version. A missing or
            // non-numeric Version makes int.Parse throw before the switch. Cases 6, 7, 8, 9, 10,
            // 19 and 21 are the edition codes, 11, 12, 13 and 16 are add-ons, and 22 is the online
            // check.
            Post("/activateClient", param =>
            {
                var dataSwitch = this.Bind<KeyWrapper>();
                var version = int.Parse(dataSwitch.Version);
                switch (version)
                {
                    // If the cash register license already passes, the case returns true without
                    // calling ActiveArchive. Otherwise ActiveArchive decides, and only on success
                    // is activation recorded. Cases 7 through 19 below follow the same pattern.
                    case 6:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                // The save task is started without await, so the response does not
                                // wait for it and errors from it are not seen here. The in-memory
                                // flags are set right after, which lets /IsActivated report true
                                // at once.
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                Program.Active = true;
                                return Response.AsJson(true);
                            }

                            // A failed activation throws a bare Exception, so the client gets
                            // Nancy's error response instead of false.
                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 7:

                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                Program.Active = true;
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 8:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                Program.Active = true;
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 21:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                Program.Active = true;
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 9:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                Program.Active = true;
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 10:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                // Program.Active is set before IsActivated here, the reverse of
                                // the earlier cases. Nothing runs between the two assignments.
                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }

                    case 19:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }


                    // Add-on cases validate the same way through ActiveArchive but save no setting
                    // and leave Program.Active and IsActivated unchanged.
                    case 16:
                    {
                        if (!GenerateRate.CheckZvtTerminal())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 12:
                    {
                        if (!GenerateRate.CheckKds(""))
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 11:
                    {
                        if (!GenerateRate.CheckRksv())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }

                    case 13:
                    {
                        if (!GenerateRate.CheckInsika())
                        {
                            if (GenerateRate.ActiveArchive(dataSwitch))
                            {
                                return Response.AsJson(true);
                            }

                            throw new Exception();
                        }

                        return Response.AsJson(true);
                    }
                    case 22:
                    {
                        // Forwards the posted ClientId and InvoiceId to the online check and
                        // blocks on it through .Result.
                        if (InternetLicenseCheckup.CheckDatevLicenseAsync(dataSwitch.ClientId, dataSwitch.InvoiceId).Result)
                        {
                            return true;
                        }

                        // The assignment's value is the status code itself, NotFound, and that
                        // value is what the route returns.
                        return new Response().StatusCode = Nancy.HttpStatusCode.NotFound;
                    }
                    // Any Version without a case here throws, which surfaces as an error response.
                    default: throw new Exception();
                }
            });

            // Same dispatch as /activateClient, but validation uses the posted Serial through the
            // GenerateRate overloads that take it. It has no cases for 6, 21 or 22, so those fall
            // to default.
            Post("/activateSerial", param =>
            {
                var dataSwitch = this.Bind<KeyWrapper>();
                var version = int.Parse(dataSwitch.Version);
                switch (version)
                {
                    case 7:
                    {
                        // The no-argument check comes first, so an already licensed register
                        // returns true and the serial is never examined.
                        if (!GenerateRate.CheckCashRegister())
                        {
                            // The serial decides activation. On success the same setting and flags
                            // as in /activateClient are written, again without awaiting the save.
                            if (GenerateRate.CheckCashRegister(dataSwitch.Serial))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));

                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                // This route returns the plain value true rather than building the
                                // response with Response.AsJson.
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    case 8:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.CheckCashRegister(dataSwitch.Serial))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;

                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    case 9:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.CheckCashRegister(dataSwitch.Serial))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    case 10:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.CheckCashRegister(dataSwitch.Serial))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    case 19:
                    {
                        if (!GenerateRate.CheckCashRegister())
                        {
                            if (GenerateRate.CheckCashRegister(dataSwitch.Serial))
                            {
                                SettingsParameterModule.SaveSettingsParameter(
                                    new IxnoNo.SettingsParameter("IS_ACTIVATED", "true"));
                                Program.Active = true;
                                SessionDispatcher.SharedSession.CurrentConfig.IsActivated = true;
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    // Add-on serials go to the serial-taking overload of each feature's check.
                    // Success only returns true, with no setting saved and no flag changed.
                    case 16:
                    {
                        if (!GenerateRate.CheckZvtTerminal())
                        {
                            if (GenerateRate.CheckZvtTerminal(dataSwitch.Serial))
                            {
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }

                    case 12:
                    {
                        // As at construction, "" is passed to test the installed state before the
                        // posted serial is tried.
                        if (!GenerateRate.CheckKds(""))
                        {
                            if (GenerateRate.CheckKds(dataSwitch.Serial))
                            {
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    case 11:
                    {
                        if (!GenerateRate.CheckRksv())
                        {
                            if (GenerateRate.CheckRksv(dataSwitch.Serial))
                            {
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }

                    case 13:
                    {
                        if (!GenerateRate.CheckInsika())
                        {
                            if (GenerateRate.CheckInsika(dataSwitch.Serial))
                            {
                                return true;
                            }

                            throw new Exception();
                        }

                        return true;
                    }
                    // An unhandled Version throws, as in /activateClient.
                    default: throw new Exception();
                }
            });
        }
    }
}
