/*
 * Registers Nancy HTTP routes, all in the constructor, that read and change the register
 * configuration held in SessionDispatcher.SharedSession. Read routes flatten CurrentConfig, the
 * cached TaxRates and a small JSON file holding a backup path into RegisterModel objects, which
 * they return as one-element JSON arrays. Write routes bind a RegisterModel or a single value from
 * the request body. They store each value through SettingsParameterModule or TaxesModule, then
 * mirror it into the shared in-memory state, so later reads see it without a reload. Three
 * after-order and three after-receipt flags are folded into one action id from 0 to 3 on the way
 * out and unfolded into the same flags on the way in. Some routes look up the session named in the
 * "me" query parameter, sometimes also requiring its AccessToDeskIDs user setting. Others call
 * SessionDispatcher.HasDeskAccess, and the rest do no session lookup of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrisaLor.Containers;
using PrisaLor.Extension;
using PrisaLor.Model;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;

namespace PrisaLor.Module
{
    /// <summary>
    /// Nancy discovers NancyModule subclasses and builds them itself, so nothing in the program
    /// needs to construct this class; every route it serves is registered by the constructor below.
    /// </summary>
    public sealed class RegisterSettingsModule : NancyModule{
        /// <summary>
        /// The constructor only registers handlers; each lambda runs later, once per matching
        /// request. The handlers keep no fields of their own, so everything they share lives in
        /// SessionDispatcher, the database modules and the files under the user's Personal folder.
        /// </summary>
        public RegisterSettingsModule() {
            // Serializes the whole shared CurrentConfig object straight to JSON without a session
            // lookup, so the reply uses CurrentConfig's own property names rather than the
            // RegisterModel names used by /RegisterVm.
            Get("/ConfigComplete",
                _ => { return Response.AsJson(SessionDispatcher.SharedSession.CurrentConfig); });

            // Serves the RegisterSettings view only to a caller whose session is found and whose
            // user has the AccessToDeskIDs setting; any other caller gets a bare 400 with no body.
            Get("/RegisterSettings", _ =>
            {
                // The session id arrives in the "me" query parameter and may carry JSON quotes or
                // slashes; both are stripped before matching, so a raw value such as "ab12/"
                // (quotes included) is compared as ab12.
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                // Yields null both when no sessions exist and when none has a matching SessionId;
                // the match is an exact comparison through SessionId.Equals.
                var currentSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                // Settings is indexed by the integer value of the UserSetting.AccessToDeskIDs
                // member, so the user's Settings must be long enough to hold that index. The null
                // test comes first, so the short-circuit keeps a missing session from being
                // dereferenced.
                if (currentSession == null || !currentSession.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]) {
                    return new Response { StatusCode = HttpStatusCode.BadRequest }; // 400
                }

                // Nancy resolves the view named RegisterSettings through its configured view
                // engine and renders it without a model.
                return View["RegisterSettings"];
            });

            // Returns the stored backup path as a BackupPathContainer in JSON. The route
            // parameters in param are not read, and no session or desk check runs.
            Get("/BlitzKasseBackupPath", param =>
             {
                 // The file is backupPath.json inside a fixed settings subfolder of the user's
                 // Personal special folder. The same path is assembled by hand in three other
                 // handlers, so changing it means changing all four. Example: with Personal at
                 // /home/op the result is /home/op/<settings subfolder>/backupPath.json.
                 var backupPathPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                                      Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar +
                                      "backupPath.json";

                 BackupPathContainer path;

                 // A missing file, an unreadable file or JSON that does not fit
                 // BackupPathContainer all land in the catch, so the caller then sees an empty
                 // BackupPath instead of an error.
                 try {
                     path = JsonConvert.DeserializeObject<BackupPathContainer>(File.ReadAllText(backupPathPath));
                 } catch (Exception) {
                     path = new BackupPathContainer { BackupPath = string.Empty };
                 }

                 return Response.AsJson(path);
             });

            // Replaces the stored backup path with the string bound from the request body, but
            // only for a caller that passes SessionDispatcher.HasDeskAccess.
            Put("/BlitzKasseBackupPath", _ =>
            {
                // HasDeskAccess receives this module; a false result ends the handler with a 400
                // before the body is bound or the file is touched.
                if (!SessionDispatcher.HasDeskAccess(this)) {
                    return new Response { StatusCode = HttpStatusCode.BadRequest }; // 400
                }

                // The body is bound as one string and stored exactly as received.
                var backupPath = this.Bind<string>();
                var backupPathPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                                     Path.DirectorySeparatorChar + "BlitzKasseSettings" +
                                     Path.DirectorySeparatorChar + "backupPath.json";

                // WriteAllText overwrites the file in full and throws if the settings subfolder
                // does not exist. The reply echoes a container holding the same value that was
                // written, so the client can confirm what was stored.
                File.WriteAllText(backupPathPath, JsonConvert.SerializeObject(new BackupPathContainer {BackupPath = backupPath}));
                return Response.AsJson(new BackupPathContainer {BackupPath = backupPath});
            });

            // Builds the view model for the settings page from CurrentConfig, the backup-path file
            // and the cached TaxRates, and returns it as a JSON array holding exactly one
            // RegisterModel.
            Get("/RegisterVm", async _ =>
            {
                // Folds the three after-order flags into one id matching the AfterPrintActions
                // list: AfterOrderGotoLevelDetails gives 1, AfterOrderGotoLevels gives 2,
                // AfterOrderLogout gives 3, and all false gives 0. The first true flag in that
                // order wins, so if both AfterOrderGotoLevels and AfterOrderLogout were true the
                // id would be 2. SaveRegisterSettings unfolds the id back into the same flags,
                // leaving at most one true.
                var afterOrderAction = 0;
                if (SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevelDetails) {
                    afterOrderAction = 1;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevels) {
                    afterOrderAction = 2;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterOrderLogout) {
                    afterOrderAction = 3;
                }

                // Same folding for the after-receipt flags, with the same ids and the same
                // precedence. The two ids are independent, so order and receipt may map to
                // different actions.
                var afterReceiptAction = 0;
                if (SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevelDetails) {
                    afterReceiptAction = 1;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevels) {
                    afterReceiptAction = 2;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptLogout) {
                    afterReceiptAction = 3;
                }

                // Reads the same backupPath.json that GET /BlitzKasseBackupPath and PUT
                // /BlitzKasseBackupPath use.
                var backupPathPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                                     Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar +
                                     "backupPath.json";

                BackupPathContainer path;
                // On any failure this falls back to a new BackupPathContainer whose BackupPath
                // keeps whatever default that class gives it, while GET /BlitzKasseBackupPath sets
                // an empty string explicitly.
                try {
                    path = JsonConvert.DeserializeObject<BackupPathContainer>(File.ReadAllText(backupPathPath));
                } catch (Exception) {
                    path = new BackupPathContainer();
                }

                // The client receives an array with one element, not a bare object; the /SaveTax
                // reply uses the same one-element shape.
                var settings = new[] {
                    new RegisterModel {
                        // Many RegisterModel names differ from their CurrentConfig sources; for
                        // example, DisableSalesWithoutInventoryStock comes from
                        // NoAddProductsByConsistedMinus and EnableTipping from
                        // UseDrinkmoneyFunction. SaveRegisterSettings writes most of these pairs
                        // back in reverse. DatevActive, the Invoice bank fields and the default
                        // tax fields are only read here. SalesLayoutOptions lists the ids 0 and 1
                        // that SalesPageLayout may take, and Taxes is a new array copied from the
                        // shared TaxRates list.
                        SalesPageLayout = SessionDispatcher.SharedSession.CurrentConfig.SalesPageLayout,
                        KdsLimit = SessionDispatcher.SharedSession.CurrentConfig.KdsLimit,
                        UseOldLevelSelector = SessionDispatcher.SharedSession.CurrentConfig.UseOldLevelSelector,
                        DisableMiscProducts = SessionDispatcher.SharedSession.CurrentConfig.DisableMiscProducts,
                        DefaultTaxID = SessionDispatcher.SharedSession.CurrentConfig.ProductTaxIdDefaultValue,
                        DefaultTaxValue = SessionDispatcher.SharedSession.CurrentConfig.ProductTaxDefaultValue,
                        DisableSalesWithoutInventoryStock = SessionDispatcher.SharedSession.CurrentConfig.NoAddProductsByConsistedMinus,
                        AfterOrderAction = afterOrderAction,
                        AfterReceiptAction = afterReceiptAction,
                        AllocateLevelDetailToFirstUser = SessionDispatcher.SharedSession.CurrentConfig.OnlyFirsrtUserCanServe,
                        CheckInventoryCount = SessionDispatcher.SharedSession.CurrentConfig.CheckProductConsisted,
                        CondenseOrder = SessionDispatcher.SharedSession.CurrentConfig.UseCondenceSaldoProductsFunction,
                        CondenseReceipt = SessionDispatcher.SharedSession.CurrentConfig.UseCondenceBonProductsFunction,
                        CurrencyName = SessionDispatcher.SharedSession.CurrentConfig.CurrencyName,
                        EnableTipping = SessionDispatcher.SharedSession.CurrentConfig.UseDrinkmoneyFunction,
                        InventoryCountWarning = SessionDispatcher.SharedSession.CurrentConfig.MessageByProductConsistedLittleAs,
                        MiscProductsDescription = SessionDispatcher.SharedSession.CurrentConfig.OtherProductsStartText,
                        OrderWithoutPrint = SessionDispatcher.SharedSession.CurrentConfig.SaldoWithoutPrintFunction,
                        PrintSingleProducts = SessionDispatcher.SharedSession.CurrentConfig.PrintSaldoSingleProducts,
                        ShowInventoryCount = SessionDispatcher.SharedSession.CurrentConfig.ShowProductConsisted,
                        SingleUserMode = SessionDispatcher.SharedSession.CurrentConfig.SingleUserMode,
                        ReceiptFooter = SessionDispatcher.SharedSession.CurrentConfig.ReceiptFooter,
                        InstantSale = SessionDispatcher.SharedSession.CurrentConfig.InstantSale,
                        PrintRunningReceipts = SessionDispatcher.SharedSession.CurrentConfig.PrintSingleBonItemsAfterBon,
                        DisableLookupReceipt = SessionDispatcher.SharedSession.CurrentConfig.DisableLookupReceipt,
                        DisableReprintReceipt = SessionDispatcher.SharedSession.CurrentConfig.DisableReprintReceipt,
                        DisableReprintBusinessReceipt = SessionDispatcher.SharedSession.CurrentConfig.DisableReprintBusinessReceipt,
                        DisableCashOutput = SessionDispatcher.SharedSession.CurrentConfig.DisableCashOutput,
                        DisableCashInput = SessionDispatcher.SharedSession.CurrentConfig.DisableCashInput,
                        DisableSelectCustomer = SessionDispatcher.SharedSession.CurrentConfig.DisableSelectCustomer,
                        DisableDrawerPull = SessionDispatcher.SharedSession.CurrentConfig.DisableDrawerPull,
                        DisableUserReport = SessionDispatcher.SharedSession.CurrentConfig.DisableUserReport,
                        DisableSplitProductCount = SessionDispatcher.SharedSession.CurrentConfig.DisableSplitProductCount,
                        DisableUnpaidLevelDetails = SessionDispatcher.SharedSession.CurrentConfig.DisableUnpaidLevelDetails,
                        DisableOpenCashDrawer = SessionDispatcher.SharedSession.CurrentConfig.DisableOpenCashDrawer,
                        DisableEcPayment = SessionDispatcher.SharedSession.CurrentConfig.DisableEcPayment,
                        DisableTakeAwayKey = SessionDispatcher.SharedSession.CurrentConfig.DisableTakeAwayKey,
                        DisableNoReceiptKey = SessionDispatcher.SharedSession.CurrentConfig.DisableNoReceiptKey,
                        DisableTempReceipt = SessionDispatcher.SharedSession.CurrentConfig.DisableTempReceipt,
                        DisableDeliveryAddress = SessionDispatcher.SharedSession.CurrentConfig.DisableDeliveryAddress,
                        DisableDeliveryNote = SessionDispatcher.SharedSession.CurrentConfig.DisableDeliveryNote,
                        DisableBusinessReceiptInInvoice = SessionDispatcher.SharedSession.CurrentConfig.DisableBusinessReceiptInInvoice,
                        DisableAreaChange = SessionDispatcher.SharedSession.CurrentConfig.DisableAreaChange,
                        BackupPath = path.BackupPath,
                        UseHappyHour = SessionDispatcher.SharedSession.CurrentConfig.UseHappyHour,
                        DatevActive = SessionDispatcher.SharedSession.CurrentConfig.DatevActive,
                        ReceiptToDatevExport = SessionDispatcher.SharedSession.CurrentConfig.ReceiptToDatevExport,
                        InvoiceBankAccount = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankAccount,
                        InvoiceBankCountry = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCountry,
                        InvoiceBankIban = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankIban,
                        InvoiceBankName = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankName,
                        InvoiceSwiftCode = SessionDispatcher.SharedSession.CurrentConfig.InvoiceSwiftCode,
                        InvoiceBankCode = SessionDispatcher.SharedSession.CurrentConfig.InvoiceBankCode,
                        DisableSelfOrderTerminalCash = SessionDispatcher.SharedSession.CurrentConfig.DisableSelfOrderTerminalCash,
                        DisableSelfOrderTerminalEcr = SessionDispatcher.SharedSession.CurrentConfig.DisableSelfOrderTerminalEcr,
                        SalesLayoutOptions = new[] {
                            new ComboBoxContent {Id = 0, Description = "Standart"},
                            new ComboBoxContent {Id = 1, Description = "Anzahl-Wahl immer offen"}
                        },
                        AfterOrderActions = new[] {
                            new AfterPrintActions {Id = 0, Description = "Nichts unternehmen"},
                            new AfterPrintActions {Id = 1, Description = "Auf Tischauswahl umschalten"},
                            new AfterPrintActions {Id = 2, Description = "Auf Raumwahl umschalten"},
                            new AfterPrintActions {Id = 3, Description = "Abmelden"}
                        },
                        Taxes = SessionDispatcher.SharedSession.TaxRates.ToArray()
                    }
                };

                return Response.AsJson(settings);
            });

            // Returns the four after-print actions as the route's result object, and Nancy
            // negotiates the response format. The ids 0 to 3 must stay in step with the folding in
            // /RegisterVm and /SaveTax and with the switch cases in SaveRegisterSettings.
            Get("/AfterPrintActions", _ => new[] {
                new AfterPrintActions {Id = 0, Description = "Nichts unternehmen"},
                new AfterPrintActions {Id = 1, Description = "Auf Tischauswahl umschalten"},
                new AfterPrintActions {Id = 2, Description = "Auf Raumwahl umschalten"},
                new AfterPrintActions {Id = 3, Description = "Abmelden"}
            });

            // Clears seven settings tables for a caller whose session exists and whose user has
            // AccessToDeskIDs, using the same lookup as /RegisterSettings.
            Post("/ResetInventory", _ =>
            {
                // Same quote and slash stripping as in /RegisterSettings.
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var currentSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (currentSession == null || !currentSession.SessionUser.Settings[(int)UserSetting.AccessToDeskIDs]) {
                    return new Response { StatusCode = HttpStatusCode.BadRequest }; // 400
                }

                // The table names are passed to ResetModule.ClearMobileDatabase one at a time in
                // this fixed order. If one call throws, the tables after it are left as they were
                // and the request fails.
                ResetModule.ClearMobileDatabase("settings.tbl_additions");
                ResetModule.ClearMobileDatabase("settings.tbl_categories");
                ResetModule.ClearMobileDatabase("settings.tbl_customers");
                ResetModule.ClearMobileDatabase("settings.tbl_happyhour");
                ResetModule.ClearMobileDatabase("settings.tbl_level_details");
                ResetModule.ClearMobileDatabase("settings.tbl_products");
                ResetModule.ClearMobileDatabase("settings.tbl_supplements");

                // Answers with false once all seven calls have returned.
                return false;
            });

            // Truncates the payment, receipt and returned-item tables in the storage schema plus
            // temp.tbl_temp. Any caller with a valid session may run it; unlike /ResetInventory,
            // it does not look at AccessToDeskIDs.
            Post("/FirstUseSetup", _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var currentSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (currentSession == null) {
                    return new Response {StatusCode = HttpStatusCode.BadRequest}; // 400
                }

                // The three values fill the three ? placeholders of the insert in order. They are
                // the event type FIRSTRUN_SETUP, the local DateTime.Now turned by
                // DateUtility.ToMillisecondEpoch into a number and rendered as text, and the name
                // of the session's user.
                var entries = new List<string> {
                    "FIRSTRUN_SETUP",
                    DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                    currentSession.SessionUser.Name
                };
                // The event row is written before any truncation, and log.events is not among the
                // truncated tables, so a record of who ran the reset survives it.
                LorsaLio.Data.DbAdapter.DirectSqlToDataTable.InsertQuery(
                    "INSERT INTO log.events (EventType, Timestamp, Comment) VALUES (?,?,?)", entries);

                // Each TruncateTable call runs separately and in this order; a failure partway
                // leaves the earlier tables emptied and the later ones untouched.
                ResetModule.TruncateTable("storage.tbl_zpayment");
                ResetModule.TruncateTable("storage.tbl_paymentreceipts");
                ResetModule.TruncateTable("storage.tbl_paymentproducts");
                ResetModule.TruncateTable("storage.tbl_paymenttaxproducts");
                ResetModule.TruncateTable("storage.tbl_returned_order_items");
                ResetModule.TruncateTable("temp.tbl_temp");

                // Replies with JSON false after all truncations return.
                return Response.AsJson(false);
            });

            // Looks up the caller's session like /FirstUseSetup and replies 400 when it is
            // missing; otherwise it replies JSON false with no further work in this handler.
            Post("/ResetInventoryCount", _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                var currentSession = SessionDispatcher.Sessions.Any()
                    ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId))
                    : null;

                if (currentSession == null) {
                    return new Response {StatusCode = HttpStatusCode.BadRequest}; // 400
                }

                return Response.AsJson(false);
            });

            // Deletes the tax rate whose id is bound from the request body, then removes it from
            // the shared cache. No session or desk check runs here.
            Post("/DeleteTax", async _ => {
                // The request body must bind to an int, which is used as the tax Id.
                var taxId = this.Bind<int>();

                // Any nonzero result from TaxesModule.DeleteTax counts as success; on zero,
                // neither the cache nor the log is touched.
                if (await TaxesModule.DeleteTax(taxId) != 0) {
                    // RemoveAll drops every cached entry with that Id, and does nothing if none is
                    // cached.
                    SessionDispatcher.SharedSession.TaxRates.RemoveAll(x => x.Id == taxId);

                    // Log entry of type 130, with the deleted id as ChangedValue and an empty
                    // OriginalValue.
                    LogModule.SaveLog(new LogEntry {
                        Comment = "OFFICE_TAX",
                        EntryType = "130",
                        OriginalValue = "",
                        ChangedValue = taxId.ToString()
                    });

                }

                // Replies false whether or not the delete succeeded.
                return false;
            });

            // Saves edited tax rates, optionally creates one new rate, stores the default tax,
            // pushes every cached rate into the products and returns a refreshed view model. Each
            // step changes the database first and the shared session second.
            Post("/SaveTax", async _ =>
            {
                // Binds the full RegisterModel, though only Taxes, the NewTax fields and
                // DefaultTaxID are read.
                var model = this.Bind<RegisterModel>();

                // model.Taxes must be present in the bound body. Each entry is saved on its own,
                // so an error on one leaves the earlier ones saved.
                foreach (var tax in model.Taxes) {
                    // Status is set to 1 for every tax saved here.
                    var toDatabase = new Tax {
                        Id = tax.Id,
                        TaxValue = tax.TaxValue,
                        Description = tax.Description,
                        Name = tax.Name,
                        Status = 1
                    };

                    if (await TaxesModule.SaveTax(toDatabase)) {
                        // Replaces the cached tax in place at the index of the first cached entry
                        // with the same Id, keeping list order. That Id must already be in
                        // TaxRates; otherwise First throws InvalidOperationException, which aborts
                        // the handler after the database save has happened.
                        SessionDispatcher.SharedSession.TaxRates[SessionDispatcher.SharedSession.TaxRates.IndexOf(SessionDispatcher.SharedSession.TaxRates.First(x => x.Id == toDatabase.Id))] = toDatabase;
                        // Log entry of type 110, with the tax id as OriginalValue and the posted
                        // tax's ToString as ChangedValue.
                        LogModule.SaveLog(new LogEntry {
                            Comment = "OFFICE_TAX",
                            EntryType = "110",
                            OriginalValue = tax.Id.ToString(),
                            ChangedValue = tax.ToString()
                        });
                    }
                }

                // Any exception while creating the new tax, including one from GetLastCreatedTax,
                // is caught and dropped, so the default-tax and product steps below still run.
                try {
                    // A new tax is created only when NewTaxName has non-whitespace text. It is
                    // sent with Id 0, and a null description becomes an empty string.
                    if (!string.IsNullOrWhiteSpace(model.NewTaxName)) {
                        if (await TaxesModule.SaveTax(new Tax {
                            Id = 0,
                            TaxValue = model.NewTaxValue,
                            Description = model.NewTaxDescription ?? string.Empty,
                            Name = model.NewTaxName,
                            Status = 1
                        })) {
                            // The cached entry is whatever GetLastCreatedTax returns, not the
                            // object just sent with Id 0.
                            SessionDispatcher.SharedSession.TaxRates.Add(await TaxesModule.GetLastCreatedTax());
                            // ChangedValue joins value and name with an underscore; for example,
                            // value 7 and name Reduced give 7_Reduced.
                            LogModule.SaveLog(new LogEntry {
                                Comment = "OFFICE_CATEGORIES",
                                EntryType = "120",
                                OriginalValue = "0",
                                ChangedValue = model.NewTaxValue + "_" + model.NewTaxName
                            });
                        }
                    }
                } catch (Exception) {
                }

                // The default tax id is stored as text. Its value is then fetched from the
                // database by that id rather than taken from the model, so it reflects the rows
                // just saved.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRODUCT_TAX_ID_DEFAULT_VALUE", model.DefaultTaxID.ToString()));
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("PRODUCT_TAX_DEFAULT_VALUE", (await TaxesModule.GetTaxById(model.DefaultTaxID)).TaxValue.ToString()));
                // The same two values are mirrored into CurrentConfig, with a second GetTaxById
                // call supplying the value.
                SessionDispatcher.SharedSession.CurrentConfig.ProductTaxIdDefaultValue = model.DefaultTaxID;
                SessionDispatcher.SharedSession.CurrentConfig.ProductTaxDefaultValue = (await TaxesModule.GetTaxById(model.DefaultTaxID)).TaxValue;

                // Pushes every cached rate, including one just added, to
                // ProductsModule.UpdateTaxRates one at a time in cache order.
                foreach (var tax in SessionDispatcher.SharedSession.TaxRates) {
                    await ProductsModule.UpdateTaxRates(tax.Id, tax.TaxValue);
                }

                // Reloads the shared product list by blocking on GetAllProducts with .Result
                // inside the async handler, so products reflect the new rates before the reply is
                // built.
                SessionDispatcher.SharedSession.Products = ProductsModule.GetAllProducts().Result;

                // Build AfterPrint properties
                int afterOrderAction = 0;
                // Same folding of after-order and after-receipt flags as /RegisterVm, repeated for
                // this reply.
                if (SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevelDetails) {
                    afterOrderAction = 1;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevels) {
                    afterOrderAction = 2;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterOrderLogout) {
                    afterOrderAction = 3;
                }

                int afterReceiptAction = 0;
                if (SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevelDetails) {
                    afterReceiptAction = 1;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevels) {
                    afterReceiptAction = 2;
                } else if (SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptLogout) {
                    afterReceiptAction = 3;
                }

                // This reply fills fewer fields than /RegisterVm: no layout, disable flags, backup
                // path, invoice data or SalesLayoutOptions. Its Taxes come fresh from
                // TaxesModule.GetAllTaxes instead of the cache, and unset fields keep
                // RegisterModel's defaults.
                var settings = new[] {
                    new RegisterModel {
                        DefaultTaxID = SessionDispatcher.SharedSession.CurrentConfig.ProductTaxIdDefaultValue,
                        DefaultTaxValue = SessionDispatcher.SharedSession.CurrentConfig.ProductTaxDefaultValue,
                        DisableSalesWithoutInventoryStock = SessionDispatcher.SharedSession.CurrentConfig.NoAddProductsByConsistedMinus,
                        AfterOrderAction = afterOrderAction,
                        AfterReceiptAction = afterReceiptAction,
                        AllocateLevelDetailToFirstUser = SessionDispatcher.SharedSession.CurrentConfig.OnlyFirsrtUserCanServe,
                        CheckInventoryCount = SessionDispatcher.SharedSession.CurrentConfig.CheckProductConsisted,
                        CondenseOrder = SessionDispatcher.SharedSession.CurrentConfig.UseCondenceSaldoProductsFunction,
                        CondenseReceipt = SessionDispatcher.SharedSession.CurrentConfig.UseCondenceBonProductsFunction,
                        CurrencyName = SessionDispatcher.SharedSession.CurrentConfig.CurrencyName,
                        EnableTipping = SessionDispatcher.SharedSession.CurrentConfig.UseDrinkmoneyFunction,
                        InventoryCountWarning = SessionDispatcher.SharedSession.CurrentConfig.MessageByProductConsistedLittleAs,
                        MiscProductsDescription = SessionDispatcher.SharedSession.CurrentConfig.OtherProductsStartText,
                        OrderWithoutPrint = SessionDispatcher.SharedSession.CurrentConfig.SaldoWithoutPrintFunction,
                        PrintSingleProducts = SessionDispatcher.SharedSession.CurrentConfig.PrintSaldoSingleProducts,
                        ShowInventoryCount = SessionDispatcher.SharedSession.CurrentConfig.ShowProductConsisted,
                        SingleUserMode = SessionDispatcher.SharedSession.CurrentConfig.SingleUserMode,
                        ReceiptFooter = SessionDispatcher.SharedSession.CurrentConfig.ReceiptFooter,
                        InstantSale = SessionDispatcher.SharedSession.CurrentConfig.InstantSale,
                        PrintRunningReceipts = SessionDispatcher.SharedSession.CurrentConfig.PrintSingleBonItemsAfterBon,
                        AfterOrderActions = new[] {
                            new AfterPrintActions { Id = 0, Description = "Nichts unternehmen" },
                            new AfterPrintActions { Id = 1, Description = "Auf Tischauswahl umschalten" },
                            new AfterPrintActions { Id = 2, Description = "Auf Raumwahl umschalten" },
                            new AfterPrintActions { Id = 3, Description = "Abmelden" }
                        },
                        Taxes = (await TaxesModule.GetAllTaxes()).ToArray()
                    }
                };

                return Response.AsJson(settings);
            });

            // Persists every register setting from the bound RegisterModel, then mirrors each into
            // CurrentConfig, so later reads, including /RegisterVm and /ConfigComplete, see the
            // change without reloading. Only callers passing SessionDispatcher.HasDeskAccess get
            // past the 400.
            Post("SaveRegisterSettings", async _ =>
            {
                if (!SessionDispatcher.HasDeskAccess(this)) {
                    return new Response { StatusCode = HttpStatusCode.BadRequest }; // 400
                }

                // Binds the whole RegisterModel; its option lists and Taxes are not read by this
                // handler.
                var model = this.Bind<RegisterModel>();

                // Pattern for each setting: SaveSettingsParameter with the key and the value as
                // text (a bool becomes True or False), then the matching CurrentConfig property.
                // The awaits run one after another; if one throws, every setting before it is
                // saved and applied and none after it are.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_SELF_SERVICE_TERMINAL_ECR", model.DisableSelfOrderTerminalEcr.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableSelfOrderTerminalEcr =
                    model.DisableSelfOrderTerminalEcr;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_SELF_SERVICE_TERMINAL_CASH", model.DisableSelfOrderTerminalCash.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableSelfOrderTerminalCash =
                    model.DisableSelfOrderTerminalCash;

                // SalesPageLayout is stored as given; the page offers ids 0 and 1 through
                // SalesLayoutOptions.
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("SALES_PAGE_LAYOUT", model.SalesPageLayout.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.SalesPageLayout = model.SalesPageLayout;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("KDS_LIMIT", model.KdsLimit.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.KdsLimit = model.KdsLimit;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DISABLE_MISC_PRODUCTS",
                    model.DisableMiscProducts.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableMiscProducts = model.DisableMiscProducts;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("USE_OLD_LEVEL_SELECTOR",
                    model.UseOldLevelSelector.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.UseOldLevelSelector = model.UseOldLevelSelector;
                // AllocateLevelDetailToFirstUser is stored under ONLY_FIRSRT_USER_CAN_SERVE, the
                // reverse of the pairing /RegisterVm reads from OnlyFirsrtUserCanServe.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "ONLY_FIRSRT_USER_CAN_SERVE", model.AllocateLevelDetailToFirstUser.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.OnlyFirsrtUserCanServe =
                    model.AllocateLevelDetailToFirstUser;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "CHECK_PRODUCT_CONSISTED", model.CheckInventoryCount.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.CheckProductConsisted = model.CheckInventoryCount;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "USE_CONDENCE_SALDO_PRODUCTS_FUNCTION", model.CondenseOrder.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.UseCondenceSaldoProductsFunction = model.CondenseOrder;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "USE_CONDENCE_BON_PRODUCTS_FUNCTION", model.CondenseReceipt.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.UseCondenceBonProductsFunction = model.CondenseReceipt;
                // CurrencyName, like the other text settings below, is passed through ToString
                // before it is stored.
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("CURRENCY_NAME", model.CurrencyName.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.CurrencyName = model.CurrencyName;
                // DisableSalesWithoutInventoryStock is stored under
                // NO_ADD_PRODUCTS_BY_CONSISTED_MINUS, the key behind
                // CurrentConfig.NoAddProductsByConsistedMinus.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "NO_ADD_PRODUCTS_BY_CONSISTED_MINUS",
                    model.DisableSalesWithoutInventoryStock.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.NoAddProductsByConsistedMinus =
                    model.DisableSalesWithoutInventoryStock;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "USE_DRINKMONEY_FUNCTION", model.EnableTipping.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.UseDrinkmoneyFunction = model.EnableTipping;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "MESSAGE_BY_PRODUCT_CONSISTED_LITTLE_AS", model.InventoryCountWarning.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.MessageByProductConsistedLittleAs =
                    model.InventoryCountWarning;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "OTHER_PRODUCTS_START_TEXT", model.MiscProductsDescription.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.OtherProductsStartText =
                    model.MiscProductsDescription;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "SALDO_WITHOUT_PRINT_FUNCTION", model.OrderWithoutPrint.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.SaldoWithoutPrintFunction = model.OrderWithoutPrint;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "PRINT_SALDO_SINGLE_PRODUCTS", model.PrintSingleProducts.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.PrintSaldoSingleProducts = model.PrintSingleProducts;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "SHOW_PRODUCT_CONSISTED", model.ShowInventoryCount.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.ShowProductConsisted = model.ShowInventoryCount;
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("SINGLE_USER_MODE", model.SingleUserMode.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.SingleUserMode = model.SingleUserMode;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "PRINT_SINGLE_BON_ITEMS_AFTER_BON", model.PrintRunningReceipts.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.PrintSingleBonItemsAfterBon =
                    model.PrintRunningReceipts;
                // The receipt footer goes to two places: the BON_FOOTER parameter with its
                // CurrentConfig property, and the template file written next.
                await SettingsParameterModule.SaveSettingsParameter(
                    new SettingsParameter("BON_FOOTER", model.ReceiptFooter.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.ReceiptFooter = model.ReceiptFooter;
                // WriteAllLines overwrites Bon_footer.tpl in the Templates subfolder with the
                // footer as one line followed by a newline. It throws if that folder does not
                // exist, which stops the handler before the later settings are saved.
                File.WriteAllLines(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                    Path.DirectorySeparatorChar +
                    "BlitzKasseSettings" +
                    Path.DirectorySeparatorChar +
                    "Templates" +
                    Path.DirectorySeparatorChar +
                    "Bon_footer.tpl",
                    new List<string> { model.ReceiptFooter.ToString() }
                );

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "INSTANT_SALE", model.InstantSale.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.InstantSale = model.InstantSale;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_LOOKUP_RECEIPT", model.DisableLookupReceipt.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableLookupReceipt = model.DisableLookupReceipt;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_REPRINT_RECEIPT", model.DisableReprintReceipt.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableReprintReceipt = model.DisableReprintReceipt;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_REPRINT_BUSINESS_RECEIPT", model.DisableReprintBusinessReceipt.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableReprintBusinessReceipt =
                    model.DisableReprintBusinessReceipt;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_CASH_OUTPUT", model.DisableCashOutput.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableCashOutput = model.DisableCashOutput;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_CASH_INPUT", model.DisableCashInput.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableCashInput = model.DisableCashInput;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_SELECT_CUSTOMER", model.DisableSelectCustomer.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableSelectCustomer = model.DisableSelectCustomer;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_DRAWER_PULL", model.DisableDrawerPull.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableDrawerPull = model.DisableDrawerPull;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_USER_REPORT", model.DisableUserReport.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableUserReport = model.DisableUserReport;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_SPLIT_PRODUCT_COUNT", model.DisableSplitProductCount.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableSplitProductCount =
                    model.DisableSplitProductCount;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_UNPAID_LEVEL_DETAILS", model.DisableUnpaidLevelDetails.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableUnpaidLevelDetails =
                    model.DisableUnpaidLevelDetails;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_OPEN_CASH_DRAWER", model.DisableOpenCashDrawer.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableOpenCashDrawer = model.DisableOpenCashDrawer;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_EC_PAYMENT", model.DisableEcPayment.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableEcPayment = model.DisableEcPayment;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_TAKE_AWAY_KEY", model.DisableTakeAwayKey.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableTakeAwayKey = model.DisableTakeAwayKey;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_NO_RECEIPT_KEY", model.DisableNoReceiptKey.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableNoReceiptKey = model.DisableNoReceiptKey;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_TEMP_RECEIPT", model.DisableTempReceipt.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableTempReceipt = model.DisableTempReceipt;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_DELIVERY_ADDRESS", model.DisableDeliveryAddress.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableDeliveryAddress =
                    model.DisableDeliveryAddress;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_DELIVERY_NOTE", model.DisableDeliveryNote.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableDeliveryNote = model.DisableDeliveryNote;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_BUSINESS_RECEIPT_IN_INVOICE", model.DisableBusinessReceiptInInvoice.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableBusinessReceiptInInvoice =
                    model.DisableBusinessReceiptInInvoice;
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "DISABLE_AREA_CHANGE", model.DisableAreaChange.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.DisableAreaChange = model.DisableAreaChange;

                // UseHappyHour and ReceiptToDatevExport are saved like the others; DatevActive and
                // the Invoice bank fields shown by /RegisterVm are not written by this handler.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "USE_HAPPY_HOUR", model.UseHappyHour.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.UseHappyHour = model.UseHappyHour;

                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                    "RECEIPT_TO_DATEV_EXPORT",
                    model.ReceiptToDatevExport.ToString()));
                SessionDispatcher.SharedSession.CurrentConfig.ReceiptToDatevExport = model.ReceiptToDatevExport;

                // The backup path is written to backupPath.json just as PUT /BlitzKasseBackupPath
                // does, overwriting the file; it has no CurrentConfig counterpart.
                var backupPathPath =
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar +
                    "BlitzKasseSettings" + Path.DirectorySeparatorChar + "backupPath.json";
                File.WriteAllText(backupPathPath, JsonConvert.SerializeObject(new BackupPathContainer { BackupPath = model.BackupPath }));

                // Write Afterprint actions
                switch (model.AfterOrderAction) {
                    // Unfolds AfterOrderAction into the three flags. Each case writes all of
                    // LOGOUT_AFTER_SALDO, GOTO_LEVELS_AFTER_SALDO and GOTO_TABLES_AFTER_SALDO, so
                    // at most one ends up true and /RegisterVm folds it back to the same id.
                    // GOTO_TABLES_AFTER_SALDO pairs with AfterOrderGotoLevelDetails. An id outside
                    // 0 to 3 matches no case and leaves the stored flags as they were; id 0 clears
                    // all three.
                    case 0: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderLogout = false;

                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevels = false;

                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevelDetails = false;
                    }
                        break;

                    // Id 1 sets only GOTO_TABLES_AFTER_SALDO, which /RegisterVm reads back as 1.
                    case 1: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderLogout = false;

                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevels = false;

                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_SALDO", true.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevelDetails = true;
                    }
                        break;

                    // Id 2 sets only GOTO_LEVELS_AFTER_SALDO. Here all three parameters are saved
                    // before the in-memory flags change, unlike cases 0 and 1.
                    case 2: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_SALDO", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_SALDO", true.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderLogout = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevels = true;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevelDetails = false;
                    }
                        break;

                    // Id 3 sets only LOGOUT_AFTER_SALDO, the lowest-precedence flag in the
                    // folding, which still folds back to 3 because the other two are cleared here.
                    case 3: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_SALDO", true.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_SALDO", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_SALDO", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderLogout = true;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevels = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterOrderGotoLevelDetails = false;
                    }
                        break;
                }

                // Same unfolding for AfterReceiptAction, with the AFTER_BON keys and the
                // AfterReceipt flags; values outside 0 to 3 change nothing.
                switch (model.AfterReceiptAction) {
                    // Id 0 clears all three receipt flags.
                    case 0: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_BON", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_BON", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_BON", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptLogout = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevels = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevelDetails = false;
                    }
                        break;

                    // Id 1 sets only GOTO_TABLES_AFTER_BON, which pairs with
                    // AfterReceiptGotoLevelDetails.
                    case 1: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_BON", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_BON", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_BON", true.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptLogout = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevels = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevelDetails = true;
                    }
                        break;

                    // Id 2 sets only GOTO_LEVELS_AFTER_BON.
                    case 2: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_BON", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_BON", true.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_BON", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptLogout = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevels = true;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevelDetails = false;
                    }
                        break;

                    // Id 3 sets only LOGOUT_AFTER_BON; clearing the other two lets it fold back to
                    // 3.
                    case 3: {
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "LOGOUT_AFTER_BON", true.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_LEVELS_AFTER_BON", false.ToString()));
                        await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                            "GOTO_TABLES_AFTER_BON", false.ToString()));
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptLogout = true;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevels = false;
                        SessionDispatcher.SharedSession.CurrentConfig.AfterReceiptGotoLevelDetails = false;
                    }
                        break;
                }

                // One log entry of type 120 marks the save as a whole, with empty original and
                // changed values; the individual settings are not logged.
                LogModule.SaveLog(new LogEntry {
                    Comment = "OFFICE_SETTINGS",
                    EntryType = "120",
                    OriginalValue = "",
                    ChangedValue = ""
                });

                // Replies true once every step has completed; a failure earlier lets the exception
                // propagate instead of returning false.
                return true;
            });
        }
    }
}
