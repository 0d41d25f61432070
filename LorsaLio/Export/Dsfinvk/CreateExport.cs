/*
 * Builds a set of CSV export files from every sold position, paid order, barcode, customer and
 * drawer-pull marker, then packs them into a zip archive and returns the archive path. FullAsync
 * loads all source data once, walks each marker's inclusive receipt-number range to fill twelve
 * record lists, and then writes each list to its own CSV under
 * Documents/BlitzKasseDownloads/DSFINVK-Export. Each CSV is first recreated empty by PrepareFile
 * and then filled one ToCsv line per record through AppendToFile. The export folder must exist
 * before the files are written, which CheckDirectory tries to ensure; compression runs only after
 * every file has been written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LorsaLio.Module;
using LorsaLio.Utility;
using LorsaLio.WebModel;
using IxnoNo;
using IxnoNo.Wrappers.Export.DsfinVk;
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace LorsaLio.Export.Dsfinvk
{
    /// <summary>
    /// Holds no instance state, so each FullAsync call rebuilds every list from the modules and
    /// overwrites the previous export files.
    /// </summary>
    public sealed class CreateExport
    {
        /// <summary>
        /// Returns the path of the zip archive. A ReceiptNumber that is not a valid integer makes
        /// int.Parse throw FormatException or OverflowException, and that exception leaves this
        /// method uncaught.
        /// </summary>
        public async Task<string> FullAsync()
        {
           // These lists collect rows across all markers and are written out only after the loop,
           // so rows in each file appear in marker order and then in source order.
           var positions = new List<ReceiptPosition>();
            var positionTaxes = new List<ReceiptTax>();
            var positionPriceData = new List<ReceiptPriceBuilder>();
            var positionAdditionalData = new List<AdditionalReceiptData>();
            var receiptHeaders = new List<ReceiptHeader>();
            var receiptHeaderTaxData = new List<ReceiptHeaderTax>();
            var receiptHeaderLocations = new List<ReceiptLocation>();
            var receiptHeaderPaymentTypes = new List<ReceiptPaymentTypes>();
            var tseTransactions = new List<TseTransaction>();
            var drawerPullTypes = new List<DrawerPullType>();
            var drawerPullPaymentTypes = new List<DrawerPullPaymentType>();
            var drawerPullCurrencies = new List<DrawerPullCurrency>();

            // The loads are awaited one after another, and all later filtering runs in memory
            // against these complete sets, so memory use grows with the full sales history.
            var dbPositions = await PaymentModule.GetAllSoldProducts();
            var dbHeaders = await PaymentModule.GetAllPaidOrders();
            var dbBarCodes = await ProductsModule.GetBarCodes();
            var dbCustomers = await CustomersModule.GetAllCustomers();

            // config.TseClientId is stamped as ClientId on every record built below.
            var config = await ConfigModule.GetConfig();

            //Marker
            var markers = await DrawerPullModule.GetAllPullMarkers();
            // Each marker selects receipts whose parsed number lies in the inclusive
            // StartReceiptNumber..EndReceiptNumber range; for example, 100 and 105 select "100"
            // through "105". Ranges are not checked for overlap, so a receipt covered by two
            // markers is emitted once for each of them.
            for (var i = 0; i < markers.Length; i++)
            {                
                var marker = markers[i];

                // Marker gross is the sum of Price * Count over its positions; every ReceiptNumber
                // is parsed again on each filter pass.
                var grossAmount = dbPositions.Where(x => int.Parse(x.ReceiptNumber) >= marker.StartReceiptNumber &&
                                                         int.Parse(x.ReceiptNumber) <= marker.EndReceiptNumber)
                    .Sum(x => x.Price * x.Count);
                // Net divides each line's gross by 1 plus the rate as a fraction; at a rate of 19,
                // a gross of 11.90 becomes 11.90 / 1.19 = 10.00 net.
                var netAmount = dbPositions.Where(x => int.Parse(x.ReceiptNumber) >= marker.StartReceiptNumber &&
                                                       int.Parse(x.ReceiptNumber) <= marker.EndReceiptNumber)
                    .Sum(x => x.Price * x.Count / (1 + (x.Tax / 100)));
                // One business-case row per marker. Its TaxSum is the difference of the two marker
                // totals just computed, not a separately summed line tax.
                drawerPullTypes.Add(new DrawerPullType
                {
                    ClientId = config.TseClientId,
                    CreationDateString = marker.PullDate,
                    DrawerPullNumber = marker.DrawerPullNumber,
                    AgencyId = 1,
                    GrossSum = grossAmount,
                    NetSum = netAmount,
                    PullType = "Beleg",
                    PullName = "Beleg",
                    TaxSum = grossAmount - netAmount,
                    TurnoverTaxId = 1
                });
                // The cash-per-currency row is always EUR and reuses the position-based gross, not
                // the payment totals of the headers.
                drawerPullCurrencies.Add(new DrawerPullCurrency
                {
                    ClientId = config.TseClientId,
                    CreationDateString = marker.PullDate,
                    DrawerPullNumber = marker.DrawerPullNumber,
                    CurrencyName = "EUR",
                    Sum = grossAmount
                });
                
                // Headers in range are grouped by PaymentMode and their Summ values added, giving
                // one row per distinct mode per marker; for example, cash receipts of 5 and 7 plus
                // a card receipt of 3 yield cash 12 and card 3. These sums come from headers, so
                // they can differ from the position-based gross above.
                drawerPullPaymentTypes.AddRange(dbHeaders
                    .Where(x => int.Parse(x.ReceiptNumber) >= marker.StartReceiptNumber &&
                                int.Parse(x.ReceiptNumber) <= marker.EndReceiptNumber)
                    .GroupBy(x => x.PaymentMode)
                    .Select(grouping => new
                    {
                        Mode = grouping.Key, Sum = grouping.Sum(x =>  x.Summ)
                    })
                    .Select(grouping =>
                        new DrawerPullPaymentType
                        {
                            ClientId = config.TseClientId,
                            CreationDateString = marker.PullDate,
                            DrawerPullNumber = marker.DrawerPullNumber,
                            PaymentName = grouping.Mode,
                            PaymentType = grouping.Mode,
                            PaymentSum = grouping.Sum
                        }));

                //Position-Items
                foreach (var product in dbPositions.Where(x =>
                    int.Parse(x.ReceiptNumber) >= marker.StartReceiptNumber &&
                    int.Parse(x.ReceiptNumber) <= marker.EndReceiptNumber))
                {
                    // Each sold position yields four rows, all keyed by ReceiptNumber and product
                    // Id. Dates use an invariant-culture pattern whose escaped colons stay literal
                    // and whose zzz adds the UTC offset. InHouseMark is "true" only when Tax
                    // equals 19, and GtIn is empty when the product has no barcode entry.
                    positions.Add(new ReceiptPosition
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), product.Date)
                            .ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = product.ReceiptNumber,
                        PositionId = product.Id.ToString(),
                        VoucherNumber = string.Empty,
                        ProductName = product.Name,
                        TerminalId = product.DeviceId,
                        TransactionType = "Umsatz",
                        TransactionTypeName = string.Empty,
                        InHouseMark = product.Tax == 19 ? "true" : "false",
                        CancellationMark = product.Reversal.ToString(),
                        AgencyId = 0,
                        ProductNumber = product.ProductId.ToString(),
                        GtIn = dbBarCodes.Keys.Contains(product.ProductId) ? dbBarCodes[product.ProductId] : string.Empty,
                        CategoryId = product.CategoryId.ToString(),
                        CategoryName = product.CategoryName,
                        Count = product.Count,
                        Factor = 1,
                        Unit = "Stk",
                        Price = product.Price
                    });
                   
                    
                    //Position Item Taxes 
                    positionTaxes.Add(new ReceiptTax
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), product.Date)
                            .ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = product.ReceiptNumber,
                        PositionId = product.Id.ToString(),
                        TaxId = product.TaxId,
                        GrossSum = product.Count * product.Price,
                        NettSum = (product.Count * product.Price) / (1 + (product.Tax / 100)),
                        TaxSum = (product.Count * product.Price) - ((product.Count * product.Price) / (1 + (product.Tax / 100)))
                    });
                    
                    // The Basispreis row repeats exactly the gross, net and tax amounts of the tax
                    // row above, so lines_vat.csv and itemamounts.csv carry identical amounts per
                    // position.
                    positionPriceData.Add(new ReceiptPriceBuilder
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), product.Date)
                            .ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = product.ReceiptNumber,
                        PositionId = product.Id.ToString(),
                        ProcessType = "Basispreis",
                        TaxId = product.TaxId,
                        GrossSum = product.Count * product.Price,
                        NettSum = (product.Count * product.Price) / (1 + (product.Tax / 100)),
                        TaxSum = (product.Count * product.Price) - ((product.Count * product.Price) / (1 + (product.Tax / 100)))
                    });
                    
                    // The subitems row repeats product, barcode and category data together with
                    // the same base-price amounts.
                    positionAdditionalData.Add(new AdditionalReceiptData
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), product.Date)
                            .ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = product.ReceiptNumber,
                        PositionId = product.Id.ToString(),
                        ProductId = product.ProductId.ToString(),
                        GtIn = dbBarCodes.Keys.Contains(product.ProductId) ? dbBarCodes[product.ProductId] : string.Empty,
                        CategoryId = product.CategoryId.ToString(),
                        CategoryName = product.CategoryName,
                        Count = product.Count,
                        Factor = 1,
                        Unit = "Stk",
                        TaxId = product.TaxId,
                        BasePriceGrossSum = product.Count * product.Price,
                        BasePriceNettSum = (product.Count * product.Price) / (1 + (product.Tax / 100)),
                        BasePriceTaxSum = (product.Count * product.Price) - ((product.Count * product.Price) / (1 + (product.Tax / 100)))
                    });
                }
                
                
                ///Beginn mit den Quittungen///
                foreach (var receipt in dbHeaders.Where(x => int.Parse(x.ReceiptNumber) >= marker.StartReceiptNumber && int.Parse(x.ReceiptNumber) <= marker.EndReceiptNumber))
                {
                    // One header per receipt in range. ReceiptId carries the receipt-number string
                    // and ReceiptNumber carries the record Id, and both start and end date take
                    // StringDate. Customer id and address fields are filled from the first
                    // customer whose CustomerNumber equals the receipt's, otherwise they stay
                    // empty. CustomerName comes from the receipt's CustomerText, and each field
                    // rescans dbCustomers.
                    receiptHeaders.Add(new ReceiptHeader
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), receipt.Date).ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = receipt.ReceiptNumber,
                        ReceiptNumber = receipt.Id,
                        ReceiptType = "Beleg",
                        ReceiptName = string.Empty,
                        TerminalId = receipt.DeviceId,
                        CancellationMark = receipt.IsReversal.ToString(),
                        ReceiptStartDateString = receipt.StringDate,
                        ReceiptEndDateString = receipt.StringDate,
                        UserId = receipt.PersonnelId.ToString(),
                        UserName = receipt.PersonnelName,
                        GrossSum = receipt.Summ,
                        CustomerName = dbCustomers.Any(x=>x.CustomerNumber.Equals(receipt.CustomerNumber)) ? receipt.CustomerText : string.Empty,
                        CustomerId = dbCustomers.Any(x=>x.CustomerNumber.Equals(receipt.CustomerNumber)) ? dbCustomers.First(x=>x.CustomerNumber.Equals(receipt.CustomerNumber)).CustomerId.ToString() : string.Empty,
                        CustomerType = string.Empty,
                        CustomerAddress = dbCustomers.Any(x=>x.CustomerNumber.Equals(receipt.CustomerNumber)) ? dbCustomers.First(x => x.CustomerNumber.Equals(receipt.CustomerNumber)).CustomerAddress.ToString() : string.Empty,
                        CustomerZipCode = dbCustomers.Any(x => x.CustomerNumber.Equals(receipt.CustomerNumber)) ? dbCustomers.First(x=>x.CustomerNumber.Equals(receipt.CustomerNumber)).CustomerZip.ToString() : string.Empty,
                        CustomerCity = dbCustomers.Any(x => x.CustomerNumber.Equals(receipt.CustomerNumber)) ? dbCustomers.First(x => x.CustomerNumber.Equals(receipt.CustomerNumber)).CustomerCity.ToString() : string.Empty,
                        CustomerCountry = "DE",
                        CustomerTurnoverTaxId = string.Empty,
                        ReceiptComment = receipt.Comment
                    });


                    // Positions are matched to this receipt by exact string equality rather than
                    // by the parsed range test, so "007" and "7" do not match. Grouping by the
                    // (Tax, TaxId) pair yields, for example, two rows for positions at 7 and 19.
                    // The query is lazy and runs once when AddRange consumes it.
                    var result = dbPositions.Where(x => x.ReceiptNumber.Equals(receipt.ReceiptNumber))
                        .GroupBy(item => new {item.Tax, item.TaxId})
                        .Select(relation => new
                        {
                            TaxValue = relation.Key.Tax, TaxId = relation.Key.TaxId,
                            Sum = relation.Sum(x => x.Price * x.Count)
                        });
                    

                    // Each tax group gives one row, with net and tax derived from the group's
                    // gross using the same formula as the position rows.
                    receiptHeaderTaxData.AddRange(result.Select(relation => new ReceiptHeaderTax
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), receipt.Date).ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = receipt.ReceiptNumber,
                        TaxId = relation.TaxId,
                        GrossSum = relation.Sum,
                        NettSum = relation.Sum /(1 + (relation.TaxValue / 100)),
                        TaxSum = relation.Sum - (relation.Sum / (1 + (relation.TaxValue / 100)))
                    }));

                    
                    // The allocation-group row carries only the receipt's LevelDetailText.
                    receiptHeaderLocations.Add(new ReceiptLocation
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), receipt.Date).ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = receipt.ReceiptNumber,
                        ReceiptLevel = receipt.LevelDetailText
                    });
                    
                    // Each receipt yields one payment row that books its whole Summ in national
                    // currency under its single PaymentMode, with a foreign-currency sum of zero.
                    receiptHeaderPaymentTypes.Add(new ReceiptPaymentTypes
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), receipt.Date).ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = receipt.ReceiptNumber,
                        PaymentType = receipt.PaymentMode,
                        PaymentName = receipt.PaymentMode,
                        CurrencyCode = "EUR",
                        ForeignCurrencySum = 0f,
                        NationalCurrencySum = receipt.Summ
                    });
                    
                    
                    // The TSE row fixes TseId at 1 and takes its sequence, counter, signature and
                    // data directly from the receipt.
                    tseTransactions.Add(new TseTransaction
                    {
                        ClientId = config.TseClientId,
                        CreationDateString = DateUtility.FromMillisecondEpoch( new DateTime(), receipt.Date).ToString("yyyy-MM-ddTHH\\:mm\\:ss.fffzzz", CultureInfo.InvariantCulture),
                        DrawerPullNumber = marker.DrawerPullNumber,
                        ReceiptId = receipt.ReceiptNumber,
                        TseId = 1,
                        TransactionId = receipt.SecureElementSequence,
                        TransactionStart = receipt.SecureElementStartTime.ToString(),
                        TransactionFinish = receipt.SecureElementEndTime.ToString(),
                        ProcessType = "BELEG",
                        SignatureCounter = receipt.SecureElementCounter,
                        Signature = receipt.ReceiptsSignature,
                        Exception = string.Empty,
                        Data = receipt.TransactionData
                    });
                }
            }
            
            // Only the DSFINVK-Export subfolder is created explicitly, and
            // Directory.CreateDirectory also creates the missing parents.
            var target = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseDownloads";
            // CheckDirectory swallows its own errors; if the folder still does not exist, the
            // first PrepareFile throws inside the try below.
            CheckDirectory(target);
            try
            {
                // Rows end with the platform newline, which is CRLF on Windows and LF elsewhere.
                var newLine = Environment.NewLine;

                

                // Recreating the file first keeps rows from an earlier export out of this one;
                // with zero records the file still exists but stays empty.
                var lineFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" +
                                   Path.DirectorySeparatorChar + "lines.csv";
                PrepareFile(lineFilePath);
                // AppendToFile opens and closes the file once per row.
                foreach (var text in positions.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(lineFilePath, text);
                }
               
                var lineTaxFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "lines_vat.csv";
                PrepareFile(lineTaxFilePath);
                foreach (var text in positionTaxes.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(lineTaxFilePath, text);
                }
                
                
                // itemamounts.csv receives the Basispreis price rows.
                var itemAmountsFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" +Path.DirectorySeparatorChar + "itemamounts.csv";
                PrepareFile(itemAmountsFilePath);
                foreach (var text in positionPriceData.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(itemAmountsFilePath, text);
                }
                
                // subitems.csv receives the additional per-position data.
                var subitemsFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "subitems.csv";
                PrepareFile(subitemsFilePath);
                foreach (var text in positionAdditionalData.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(subitemsFilePath, text);
                }
                
                // transactions.csv receives one header row per receipt.
                var transactionFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "transactions.csv";
                PrepareFile(transactionFilePath);
                foreach (var text in receiptHeaders.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(transactionFilePath, text);
                }
                
                var transactionTaxFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "transactions_vat.csv";
                PrepareFile(transactionTaxFilePath);
                foreach (var text in receiptHeaderTaxData.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(transactionTaxFilePath, text);
                }
                
                // allocation_groups.csv is filled from the per-receipt location rows.
                var allocationGroupFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "allocation_groups.csv";
                PrepareFile(allocationGroupFilePath);
                foreach (var text in receiptHeaderLocations.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(allocationGroupFilePath, text);
                }
                
                // datapayment.csv holds payments per receipt, while payment.csv below holds them
                // per marker.
                var datapaymentFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "datapayment.csv";
                PrepareFile(datapaymentFilePath);
                foreach (var text in receiptHeaderPaymentTypes.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(datapaymentFilePath, text);
                }
                
                var transactionTseFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "transactions_tse.csv";
                PrepareFile(transactionTseFilePath);
                foreach (var text in tseTransactions.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(transactionTseFilePath, text);
                }
                
                // businesscases.csv receives one row per marker.
                var businessCasesFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "businesscases.csv";
                PrepareFile(businessCasesFilePath);
                foreach (var text in drawerPullTypes.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(businessCasesFilePath, text);
                }

                var paymentTypesFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "payment.csv";
                PrepareFile(paymentTypesFilePath);
                foreach (var text in drawerPullPaymentTypes.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(paymentTypesFilePath, text);
                }

                var cashPerCurrencyFilePath = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar + "cash_per_currency.csv";
                PrepareFile(cashPerCurrencyFilePath);
                foreach (var text in drawerPullCurrencies.Select(t => t.ToCsv() + newLine))
                {
                    AppendToFile(cashPerCurrencyFilePath, text);
                }
            }
            catch (Exception e)
            {
                // The exception is written to the console and rethrown with its stack intact, so
                // the caller still sees the failure and no archive is built.
                Console.WriteLine(e);  
                throw;
            }

            // The archive lies in target, outside dataFolder, beside the export folder.
            string archiveFilePath = target + Path.DirectorySeparatorChar + "DSFINVK.zip";
            try
            {
                var archiveFileName = target + Path.DirectorySeparatorChar + "DSFINVK.zip";
                var dataFolder = target + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar;
                // The archive path is returned only if this call does not throw.
                CompressionUtility.CreateSample(archiveFileName, null, dataFolder);
            }
            catch (Exception)
            {
                throw;
            }
            return archiveFilePath;
        }


        /// <summary>
        /// When dir is blank, it creates UserProfile/DSFINVK-Export, then rewrites dir to a sibling
        /// name with " - " and the timestamp appended, which is not created here, and returns true.
        /// Otherwise it creates dir/DSFINVK-Export and returns whether that succeeded.
        /// </summary>
        private static bool CreateDirectory(ref string dir, double timestamp)
        {
            if (string.IsNullOrWhiteSpace(dir))//No directory has been specified
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                Directory.CreateDirectory(dir + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar);
                // The timestamp is formatted by double.ToString in the current culture, so the
                // decimal separator varies by machine.
                dir = dir + Path.DirectorySeparatorChar + "DSFINVK-Export" + " - " + timestamp + Path.DirectorySeparatorChar;
                return true;
            }

            try
            {
                Directory.CreateDirectory(dir + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar);
                return true;
            }
            catch (Exception)
            {
                // Any failure is reported as false, and dir keeps the value that was passed in.
                return false;
            }
        }

        /// <summary>
        /// CodeBase is a file URI of the executing assembly; this turns it into a local path and
        /// drops the file name to get its folder.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                // Unescaping turns sequences such as %20 back into spaces before the directory
                // name is taken.
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// The reassignment of dir only affects this local copy. Creation is attempted only if the
        /// folder is missing, and any error is ignored.
        /// </summary>
        private static void CheckDirectory(string dir)
        {
            try
            {
                dir = dir + Path.DirectorySeparatorChar + "DSFINVK-Export" + Path.DirectorySeparatorChar;
                if (Directory.Exists(dir)) return;

                Directory.CreateDirectory(dir);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        
        /// <summary>
        /// Replaces the file's whole content with content, creating the file if it is absent.
        /// </summary>
        public void WriteToFile(string filepath, string content)
        {
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            // Closing the stream returned by File.Create releases its handle so that AppendAllText
            // can open the file.
            File.Create(filepath).Close();
            File.AppendAllText(filepath, content);
        }

        /// <summary>
        /// Leaves an empty file at filepath, discarding any earlier content, so later appends start
        /// from nothing.
        /// </summary>
        private void PrepareFile(string filepath)
        {
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            File.Create(filepath).Close();
        }
        
        /// <summary>
        /// File.AppendAllText creates the file if it is missing and writes UTF-8 text without a
        /// byte-order mark.
        /// </summary>
        private static void AppendToFile(string filepath, string content)
        {
            File.AppendAllText(filepath, content);
        }
    }
}
