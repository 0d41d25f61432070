/*
 * Creates RKSV-signed receipts. RksvPresent probes a service over HTTP on localhost port 8005, and
 * signatures are requested through RksvSignature.RksvFromHttp with host localhost. The collection,
 * monthly and annual methods each build an empty pseudo receipt, get it signed, store it, update
 * LastSignature, print it to hostAddress and log it. RksvTransactionAsync turns a sale's per-rate
 * sums into cents, signs them, and tracks a damaged period in the shared config whenever the probe
 * fails. That period links the two paths: it sets AwaitingCollectionReceipt and the damaged
 * signatures, and the collection method runs only while that flag is set, then clears them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Module;
using LorsaLio.Print;
using IxnoNo;
using IxnoNo.Utility;
using IxnoNo.Wrappers;
using Newtonsoft.Json;

namespace PrisaLor.ApplicationModule.Fiscalisation
{
    /// <summary>
    /// Has only static members. State kept between calls lives in
    /// SessionDispatcher.SharedSession.CurrentConfig and is mirrored to settings rows through
    /// SettingsParameterModule.
    /// </summary>
    public class Rksv
    {
        /// <summary>
        /// Is the RKSV/2017 compliance server active?
        /// </summary>
        /// <returns></returns>
        public static bool RksvPresent()
        {
            // Holds whatever JSON bool the service returns, or false if the call fails.
            bool result;

            // Any failure is caught and read as "not present": a refused connection, a timeout or
            // a body that is not a JSON bool.
            try
            {
                using (var client = new WebClient())
                {
                    // This is a blocking GET, and it runs again on every call; each create method
                    // and each sale pays for one probe.
                    result = JsonConvert.DeserializeObject<bool>(client.DownloadString("http://localhost:8005/InitializeRksv"));
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Creates an asynchronous collection receipt
        /// </summary>
        /// <param name="session"></param>
        /// <param name="hostAddress"></param>
        /// <returns></returns>
        public static async Task<bool> CreateRksvCollectionReceiptAsync(CompositeSession session, string hostAddress)
        {
            //cancel if RKSV is not available
            if (!RksvPresent())
                return false;

            //return immediately if config says there's nothing to collect
            if (!SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
                return false;

            // create pseudo receipt
            var collectionReceipt = new PaidOrders
            {
                Paid = true,
                PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                PersonnelId = session.SessionUser.Id,
                PersonnelName = session.SessionUser.Name,
                ProductCount = 0,
                MoneyGiven = 0f,
                ReceiptNumber = await ReceiptModule.GetNextReceiptNumber(),
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                Comment = "Sammelbeleg laut RKSV"
            };

            // setup an empty turnovers array for our RKSV request;
            var keyFormattedContent = new KeyValuePair<int, long[]>(2, new long[5]);

            // request signature
            var signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig, "localhost");

            // did we receive all required fields?
            if (!string.IsNullOrWhiteSpace(signature.OcrCode))
            {
                // Reached only when the probe succeeded, AwaitingCollectionReceipt was set, and
                // signing with type key 2 and five zero turnovers returned a non-blank OcrCode.
                // That code becomes the stored receipt signature.
                collectionReceipt.ReceiptsSignature = signature.OcrCode;
                collectionReceipt.Comment = signature.ReceiptSignature + "/*\\" + signature.DepLogEntry + "/*\\" + signature.SignLogEntry;

                // write db entry
                await ReceiptModule.InsertReceipt(await ReceiptModule.MakeNewReceipt(collectionReceipt, new List<SoldProduct>()));

                //send to printer
                var printData = await TemplateParser.SendCollectionReceipt(signature.FiscalQr,
                    SessionDispatcher.SharedSession.CurrentConfig);

                // RKSV backup values
                SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature = string.Empty;
                // These resets end the damaged period that RksvTransactionAsync opens. It records
                // a new FirstDamagedReceiptSignature and sets the flag again only while this value
                // is blank, so a later failed probe starts a fresh period.
                SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature = string.Empty;
                // Once the flag is false, further calls return false before any signature is
                // requested, until a sale with a failed probe sets it again.
                SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt = false;
                SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate = string.Empty;
                // save to db
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_DAMAGED_RECEIPT", SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature));
                // Each reset value is written to its own settings row, keeping the stored settings
                // in step with the in-memory config.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_AWAITING_COLLECTION", SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt.ToString()));
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_FIRST_DAMAGED_RECEIPT", SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature));
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEVICE_DAMAGED_START_DATE", SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate));

                // since this is a regular entry we can save the signature for legacy reasons
                SessionDispatcher.SharedSession.CurrentConfig.LastSignature = signature.ReceiptSignature;
                // LastSignature is replaced by this receipt's signature. Every successful signing
                // path in this class does the same.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_SIGNATURE", SessionDispatcher.SharedSession.CurrentConfig.LastSignature));

                // The printer is the config's default printer, addressed by its WinHandle. The job
                // goes to hostAddress, whereas signing above always targets localhost.
                var printerRequest = new PrintRequest() { Payload = printData, PrinterName = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle };
                // By the time this call runs, the receipt row and all settings are already saved,
                // so an exception here leaves them in place.
                HttpPrint.PrintToHttp(printerRequest, hostAddress);

                // All four signing paths log with Comment RECEIPT_RKSV and EntryType 110;
                // OriginalValue tells them apart.
                LogModule.SaveLog(new LogEntry { Comment = "RECEIPT_RKSV", EntryType = "110", OriginalValue = "COLLECTION", ChangedValue = signature.ReceiptSignature });

                return true;
            }

            // With a blank OcrCode nothing is inserted, printed or reset, and
            // AwaitingCollectionReceipt stays set, so a later call can try again.
            return false;
        }

        /// <summary>
        /// Creates an asynchronous monthly receipt
        /// </summary>
        /// <param name="session"></param>
        /// <param name="hostAddress"></param>
        /// <returns></returns>
        public static async Task<bool> CreateRksvMonthlyReceiptAsync(CompositeSession session, string hostAddress)
        {
            //cancel if RKSV is not available
            if (!RksvPresent())
                return false;

            // create pseudo receipt
            var monthlyReceipt = new PaidOrders
            {
                Paid = true,
                PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                PersonnelId = session.SessionUser.Id,
                PersonnelName = session.SessionUser.Name,
                ProductCount = 0,
                MoneyGiven = 0f,
                ReceiptNumber = await ReceiptModule.GetNextReceiptNumber(),
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                Comment = "Monatsbeleg laut RKSV"
            };

            // setup an empty turnovers array for our RKSV request;
            var keyFormattedContent = new KeyValuePair<int, long[]>(2, new long[5]);

            // request signature
            var signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig, "localhost");

            // did we receive all required fields?
            if (!string.IsNullOrWhiteSpace(signature.OcrCode))
            {
                // Follows the same flow as the collection receipt, also with type key 2 and five
                // zero turnovers. The difference is that there is no AwaitingCollectionReceipt
                // check and the damaged-period values are not reset.
                monthlyReceipt.ReceiptsSignature = signature.OcrCode;
                // Uses the same three-part comment format as the collection receipt, replacing the
                // placeholder text.
                monthlyReceipt.Comment = signature.ReceiptSignature + "/*\\" + signature.DepLogEntry + "/*\\" + signature.SignLogEntry;

                // write db entry
                await ReceiptModule.InsertReceipt(await ReceiptModule.MakeNewReceipt(monthlyReceipt, new List<SoldProduct>()));

                // send to printer
                var printData =
                    await TemplateParser.SendMonthlyReceipt(signature.FiscalQr, SessionDispatcher.SharedSession.CurrentConfig);

                // since this is a regular entry we can save the signature for legacy reasons
                SessionDispatcher.SharedSession.CurrentConfig.LastSignature = signature.ReceiptSignature;
                // Persisted right after the in-memory update, so the stored last signature matches
                // this receipt.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_SIGNATURE", SessionDispatcher.SharedSession.CurrentConfig.LastSignature));

                // Printer lookup and the hostAddress target match the collection receipt.
                var printerRequest = new PrintRequest() { Payload = printData, PrinterName = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle };
                HttpPrint.PrintToHttp(printerRequest, hostAddress);

                // Logged only after the print call returns. A blank OcrCode skips the log entry as
                // well.
                LogModule.SaveLog(new LogEntry { Comment = "RECEIPT_RKSV", EntryType = "110", OriginalValue = "MONTHLY", ChangedValue = signature.ReceiptSignature });

                return true;
            }

            // With no OCR code the pseudo receipt is dropped: no row, no print, no log, and
            // LastSignature is left unchanged.
            return false;
        }


        /// <summary>
        /// Creates an asynchronous annual receipt
        /// </summary>
        /// <param name="session"></param>
        /// <param name="hostAddress"></param>
        /// <returns></returns>
        public static async Task<bool> CreateRksvAnnualReceiptAsync(CompositeSession session, string hostAddress)
        {
            //cancel if RKSV is not available
            if (!RksvPresent())
                return false;

            // create pseudo receipt
            var annualReceipt = new PaidOrders
            {
                Paid = true,
                PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                PersonnelId = session.SessionUser.Id,
                PersonnelName = session.SessionUser.Name,
                ProductCount = 0,
                MoneyGiven = 0f,
                ReceiptNumber = await ReceiptModule.GetNextReceiptNumber(),
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                Comment = "Jahresbeleg laut RKSV"
            };

            // setup an empty turnovers array for our RKSV request;
            var keyFormattedContent = new KeyValuePair<int, long[]>(2, new long[5]);

            // request signature
            var signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig, "localhost");

            // did we receive all required fields?
            if (!string.IsNullOrWhiteSpace(signature.OcrCode))
            {
                // Same flow as the monthly receipt. The comment is assigned before the OCR code
                // here, and both assignments happen before the insert, so the order has no effect.
                annualReceipt.Comment = signature.ReceiptSignature + "/*\\" + signature.DepLogEntry + "/*\\" + signature.SignLogEntry;
                annualReceipt.ReceiptsSignature = signature.OcrCode;

                // write db entry
                await ReceiptModule.InsertReceipt(await ReceiptModule.MakeNewReceipt(annualReceipt, new List<SoldProduct>()));

                // since this is a regular entry we can save the signature for legacy reasons
                SessionDispatcher.SharedSession.CurrentConfig.LastSignature = signature.ReceiptSignature;
                // Unlike the other two pseudo receipts, the last signature is saved before the
                // print data is built. If template rendering throws, LastSignature is already
                // updated.
                await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_SIGNATURE", SessionDispatcher.SharedSession.CurrentConfig.LastSignature));
               
                // Print data comes from the annual template, filled with the fiscal QR bytes and
                // the current config.
                var printData =
                    await TemplateParser.SendAnnualReceipt(signature.FiscalQr, SessionDispatcher.SharedSession.CurrentConfig);

                var printerRequest = new PrintRequest() { Payload = printData, PrinterName = (await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId)).WinHandle };
                HttpPrint.PrintToHttp(printerRequest, hostAddress);

                // Logged as ANNUAL, after the print call.
                LogModule.SaveLog(new LogEntry { Comment = "RECEIPT_RKSV", EntryType = "110", OriginalValue = "ANNUAL", ChangedValue = signature.ReceiptSignature });

                return true;
            }

            // Same outcome as the other pseudo receipts when no OCR code comes back.
            return false;
        }

        /// <summary>
        /// Handles asynchronous RKSV transactions
        /// </summary>
        /// <param name="billingItems">products</param>
        /// <param name="type">Transaction Type</param>
        /// <returns></returns>
        public static async Task<KeyValuePair<string[], byte[]>> RksvTransactionAsync(List<SoldProduct> billingItems, int type = 3)
        {
            // calculate group table
            float sumTaxRate20 = billingItems.Where(x => x.Tax == 20).Sum(x => x.Price * x.Count);
            // Each sum covers only items whose Tax equals that rate exactly, adding Price times
            // Count as float. Items with any other rate fall into none of the five groups.
            float sumTaxRate10 = billingItems.Where(x => x.Tax == 10).Sum(x => x.Price * x.Count);
            float sumTaxRate13 = billingItems.Where(x => x.Tax == 13).Sum(x => x.Price * x.Count);
            float sumTaxRate0 = billingItems.Where(x => x.Tax == 0).Sum(x => x.Price * x.Count);
            // The 19 percent group comes last; the array below keeps the order 20, 10, 13, 0, 19.
            float sumTaxRate19 = billingItems.Where(x => x.Tax == 19).Sum(x => x.Price * x.Count);

            // Converts each float sum to whole cents. With N2 and the invariant culture, 1234.5
            // becomes "1,234.50", removing the comma and dot leaves "123450", and that parses to
            // 123450. A negative sum of -12.3 becomes "-12.30" and then -1230.
            long[] turnovers =
            {
                long.Parse(sumTaxRate20.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace(".", "")),
                long.Parse(sumTaxRate10.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace(".", "")),
                long.Parse(sumTaxRate13.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace(".", "")),
                long.Parse(sumTaxRate0.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace(".", "")),
                long.Parse(sumTaxRate19.ToString("N2", CultureInfo.InvariantCulture).Replace(",", "").Replace(".", ""))
            };

            //check if we're ok and tax-compliant
            var cardActive = RksvPresent();

            // Default value only. The four checks below cover all four combinations of cardActive
            // and RksvTrainingMode, so one of them overwrites it.
            var signature = new RksvSignatureResponse();

            //proceed with normal transaction
            if (cardActive && !SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
            {
                // generate signature
                var keyFormattedContent = new KeyValuePair<int, long[]>(type, turnovers);
                // Probe succeeded and not training: signs with the caller's type (3 by default)
                // and the real turnovers. The cent total is then added to the turnover counter,
                // for example 3000 + 1500 = 4500.
                signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig, "localhost");
                // increment total turnover counter
                await RksvModule.IncrementTurnover(turnovers.Sum());
            }

            //training mode
            if (cardActive && SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
            {
                // generate signature
                var keyFormattedContent = new KeyValuePair<int, long[]>(1, turnovers);
                // Training with the probe succeeded: type key 1 replaces the caller's type, and
                // the turnover counter is left unchanged.
                signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig,
                    "localhost");
            }

            // device damaged
            if (!cardActive && SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
            {
                // generate signature
                var keyFormattedContent = new KeyValuePair<int, long[]>(1, turnovers);
                // Training with a failed probe: also signed with type key 1 and no counter
                // increment, but the damaged-period bookkeeping below still runs.
                signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig,
                    "localhost");

                // is this our very first time?
                if (string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature))
                {
                    // First signature of a damaged period. Its signature and the start time
                    // (formatted in the current culture) are kept, and AwaitingCollectionReceipt
                    // is set, which CreateRksvCollectionReceiptAsync requires.
                    SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature = signature.ReceiptSignature;
                    SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                    SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt = true;

                    // save
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_AWAITING_COLLECTION",
                            SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt.ToString()));
                    // All three values are saved, so the damaged period is recorded in the
                    // settings store as well as in memory.
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_FIRST_DAMAGED_RECEIPT",
                            SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature));
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEVICE_DAMAGED_START_DATE",
                            SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate));
                }
                else
                {
                    // Later signatures in the same period only overwrite
                    // LastDamagedRecieptSignature, so the period runs from the first to the most
                    // recent such receipt.
                    SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature = signature.ReceiptSignature;
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_DAMAGED_RECEIPT",
                            SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature));
                }
            }

            //transaction failed, however it is a regular transaction
            if (!cardActive && !SessionDispatcher.SharedSession.CurrentConfig.RksvTrainingMode)
            {
                // generate signature
                var keyFormattedContent = new KeyValuePair<int, long[]>(type, turnovers);
                // Failed probe and not training: makes the same signing request and counter
                // increment as the normal branch, then runs the damaged-period bookkeeping.
                signature = RksvSignature.RksvFromHttp(keyFormattedContent, SessionDispatcher.SharedSession.CurrentConfig,
                    "localhost");

                // increment total turnover counter
                await RksvModule.IncrementTurnover(turnovers.Sum());

                // is this our very first time?
                if (string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature))
                {
                    // Same first-of-period handling as in the training branch above.
                    SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature = signature.ReceiptSignature;
                    SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                    SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt = true;

                    // save
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_AWAITING_COLLECTION",
                            SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt.ToString()));
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_FIRST_DAMAGED_RECEIPT",
                            SessionDispatcher.SharedSession.CurrentConfig.FirstDamagedReceiptSignature));
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEVICE_DAMAGED_START_DATE",
                            SessionDispatcher.SharedSession.CurrentConfig.DeviceDamagedStartDate));
                }
                else
                {
                    // Same follow-up handling as in the training branch: only the last damaged
                    // signature moves.
                    SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature = signature.ReceiptSignature;
                    await
                        SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_DAMAGED_RECEIPT",
                            SessionDispatcher.SharedSession.CurrentConfig.LastDamagedRecieptSignature));
                }
            }

            // since this is a regular entry we can save the signature for legacy reasons
            SessionDispatcher.SharedSession.CurrentConfig.LastSignature = signature.ReceiptSignature;
            // Runs after every branch, training included, so LastSignature always holds the latest
            // signature. The returned pair holds OcrCode, DepLogEntry, SignLogEntry and
            // ReceiptSignature in that order, together with the FiscalQr bytes.
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("RKSV_LAST_SIGNATURE", SessionDispatcher.SharedSession.CurrentConfig.LastSignature));

            // log
            LogModule.SaveLog(new LogEntry { Comment = "RECEIPT_RKSV", EntryType = "110", OriginalValue = "REGULAR", ChangedValue = signature.ReceiptSignature });

            // return OCR and QR
            return new KeyValuePair<string[], byte[]>(new[]
                {signature.OcrCode, signature.DepLogEntry, signature.SignLogEntry, signature.ReceiptSignature}, signature.FiscalQr);
        }
    }
}
