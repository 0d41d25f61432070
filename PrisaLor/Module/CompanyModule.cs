/*
 * Serves and saves the company details through Nancy HTTP routes. GET /CompanyInfo finds the
 * caller's session from the "me" query value and serves the "Firmendaten" view only if that
 * session's user has the AccessToDeskIDs setting. GET /CompanyInfoVm returns a fresh CompanyInfo,
 * and GET /UploadBlitzConnect asks an address taken from the query and reports whether the reply
 * mentions "true". POST /CompanyInfo stores every bound field through SettingsParameterModule,
 * mirrors it into SessionDispatcher.SharedSession.CurrentConfig, rewrites two header template
 * files from the fields chosen for printing, and writes a log entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using PrisaLor.Extension;
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;

namespace PrisaLor.Module
{
    /// <summary>
    /// All routes are registered in the constructor, so they exist as soon as Nancy builds the
    /// module.
    /// </summary>
    public sealed class CompanyModule : NancyModule
    {
        public CompanyModule()
        {
            Get("/CompanyInfo", _ =>
            {
                // Quotes and slashes are stripped before matching, so a query value of "\"abc/\""
                // is looked up as abc.
                string sessionId = (string) Request.Query.me.Value;
                sessionId = sessionId.Replace("\"", "").Replace("/", "");
                // The Any() guard yields null for an empty session list; otherwise FirstOrDefault
                // returns the first session whose id equals the cleaned value exactly
                // (case-sensitive), or null.
                CompositeSession currentSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;

                // The null test must come first so Settings is never read from a missing session;
                // an unknown session and a user without the setting both get 400 instead of the
                // page.
                if (currentSession == null || !currentSession.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs])
                {
                    return new Response {StatusCode = Nancy.HttpStatusCode.BadRequest};
                }

                return View["Firmendaten"];
            });

            // Wraps a default CompanyInfo in a one-element array, the same shape the POST handler
            // sends back.
            Get("/CompanyInfoVm", _ => new[] {new CompanyInfo()});
            
            Get("/UploadBlitzConnect", _ =>
            {
                // Only quotes are removed here, unlike the session route, so slashes stay and the
                // value can carry a path as well as a host.
                string ipAdressFromUi = (string) Request.Query.me.Value;
                ipAdressFromUi = ipAdressFromUi.Replace("\"", "");
                string connectorIdFromUi = (string) Request.Query.connectorId.Value;

                bool testResult = false;

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(@"http://" +ipAdressFromUi + "&connectorId=" + connectorIdFromUi);
                request.ContentType = "application/json";
                request.Method = "GET";
                // GetResponse blocks until the remote side answers; a null response stream is
                // turned into an InvalidOperationException, and a non-success HTTP status makes
                // HttpWebRequest throw a WebException, which this handler does not catch.
                using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream() ?? throw new InvalidOperationException()))
                {
                    // The whole body is lowercased and searched for the substring, so a reply of
                    // {"ok":TRUE} counts as true and any reply without those four letters counts
                    // as false.
                    testResult = sr.ReadToEnd().ToLower().Contains("true");
                }

                return Response.AsJson(testResult);
            });

            Post("/CompanyInfo", async (_) =>
            {
                // The access check runs before binding, so a rejected request writes nothing and
                // gets 400.
                if (!SessionDispatcher.HasDeskAccess(this))
                {
                    return new Response {StatusCode = Nancy.HttpStatusCode.BadRequest};
                }

                // Nancy fills CompanyInfo from the posted form or body by matching property names.
                CompanyInfo info = this.Bind<CompanyInfo>();

                // Each of the eight company fields is written twice, first to the stored parameter
                // and then to the in-memory CurrentConfig, so the shared session sees the new
                // value without reloading; each await finishes before the next write starts.
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_NAME", info.CompanyName));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyName = info.CompanyName;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_STREET", info.CompanyAdress));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyAdress = info.CompanyAdress;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_CITY", info.CompanyCity));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyCity = info.CompanyCity;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_EMAIL", info.CompanyEmail));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyEmail = info.CompanyEmail;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_PERSON_NAME", info.CompanyOwner));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyOwner = info.CompanyOwner;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_TELEFON", info.CompanyPhone));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyPhone = info.CompanyPhone;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_TAX_NUMBER", info.CompanyTaxId));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyTaxId = info.CompanyTaxId;
                await SettingsParameterModule.UpdateSettingsParameter(new SettingsParameter("FIRMS_ZIP", info.CompanyZip));
                SessionDispatcher.SharedSession.CurrentConfig.CompanyZip = info.CompanyZip;

                // Collects the lines for both header templates; each printed field adds its value
                // and then a separate "<br>" line.
                List<string> header = new List<string>();

                // All eight print flags are reset to false, stored and in memory, before the
                // blocks below switch on only the selected ones; a box left unchecked in the form
                // therefore ends up false even if it was true before.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_NAME", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyName = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_STREET", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyStreet = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_CITY", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyCity = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_PHONE", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyPhone = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_OWNER", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyOwner = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_ZIP", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyZip = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_TURNOVER_TAX_ID", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyTurnoverTaxId = false;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_EMAIL", "false"));
                SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyEmail = false;

                // Bank details and the starting cash are stored as their ToString text, while
                // CurrentConfig receives the bound values themselves.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("INVOICE_BANK_ACCOUNT", info.InvoiceBankAccount.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankAccount = info.InvoiceBankAccount;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("INVOICE_BANK_CODE", info.InvoiceBankCode.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCode = info.InvoiceBankCode;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("INVOICE_BANK_COUNTRY", info.InvoiceBankCountry.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCountry = info.InvoiceBankCountry;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("INVOICE_BANK_NAME", info.InvoiceBankName.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankName = info.InvoiceBankName;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("INVOICE_BANK_IBAN", info.InvoiceBankIban.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankIban = info.InvoiceBankIban;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("INVOICE_SWIFT_CODE", info.InvoiceSwiftCode.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InvoiceSwiftCode = info.InvoiceSwiftCode;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("START_CASH_IN_DRAWER", info.StartCashInDrawer.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.StartCashInDrawer = info.StartCashInDrawer;

                // The order of these blocks fixes the header order: name, address, city, phone,
                // owner, zip, tax id, email. For example, with only PrintName and PrintCity set,
                // header becomes [name, "<br>", city, "<br>"], four lines.
                if (info.PrintName)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_NAME", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyName = true;
                    header.Add(info.CompanyName);
                    header.Add("<br>");
                }
                if (info.PrintAdress)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_STREET", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyStreet = true;
                    header.Add(info.CompanyAdress);
                    header.Add("<br>");
                }
                if (info.PrintCity)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_CITY", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyCity = true;
                    header.Add(info.CompanyCity);
                    header.Add("<br>");
                }
                if (info.PrintPhone)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_PHONE", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyPhone = true;
                    header.Add(info.CompanyPhone);
                    header.Add("<br>");
                }
                if (info.PrintOwner)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_OWNER", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyOwner = true;
                    header.Add(info.CompanyOwner);
                    header.Add("<br>");
                }
                if (info.PrintZip)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_ZIP", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyZip = true;
                    header.Add(info.CompanyZip);
                    header.Add("<br>");
                }
                if (info.PrintTaxId)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_TURNOVER_TAX_ID", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyTurnoverTaxId = true;
                    header.Add(info.CompanyTaxId);
                    header.Add("<br>");
                }
                if (info.PrintEmail)
                {
                    await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRINT_COMPANY_EMAIL", "true"));
                    SessionDispatcher.SharedSession.CurrentConfig.PrintCompanyEmail = true;
                    header.Add(info.CompanyEmail);
                    header.Add("<br>");
                }
                //update root templates of bon and bewirtungsbeleg
                try
                {
                    // Both templates receive identical lines under the user's Personal folder in
                    // BlitzKasseSettings/Templates; WriteAllLines replaces any existing file, and
                    // an empty header leaves both files empty. It does not create missing folders,
                    // and the catch below discards that or any other write error, so the settings
                    // saved above stay in place and the request still succeeds.
                    File.WriteAllLines(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_header.tpl", header);
                    File.WriteAllLines(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bewirtungsbeleg_header.tpl", header);
                }
                catch
                {
                    // ignored
                }

                // The log entry is written only after all settings and templates have been
                // handled, so it follows the completed update.
                LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE",
                    EntryType = "120",
                    OriginalValue = "0",
                    ChangedValue = "COMPANY_INFO"
                });

                // The reply carries a new default CompanyInfo rather than the saved values, in the
                // same one-element array shape as /CompanyInfoVm.
                info = new CompanyInfo();
                return Response.AsJson(new[] { info });
            });
        }
    }
}
