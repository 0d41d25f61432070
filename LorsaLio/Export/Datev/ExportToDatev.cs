/*
 * Writes XML export files for receipts into folders under the user's Documents directory, taking
 * company, bank and currency details from the Config held in _context. Both GenerateReceiptExport
 * overloads build the same invoice document for each receipt. That document has header attributes,
 * invoice info derived from the receipt number, a fixed invoice party, supplier and bank data, one
 * item element per receipt item and one tax_line total per tax entry. The single-receipt overload
 * saves one file and returns its path, while the other saves one file per receipt in a named
 * subfolder and returns that folder. CreateLedgerExport has CreateCashLedger write a ledger file
 * per receipt, then writes a document.xml in the same folder that refers to each ledger file by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using IxnoNo;
using LorsaLio.Utility;

namespace LorsaLio.Export.Datev
{
    public class ExportToDatev
    {
        /// <summary>
        /// Supplies the company, bank and currency values written into the exports; the methods
        /// only read it.
        /// </summary>
        private readonly Config _context;

        public ExportToDatev(Config context)
        {
            this._context = context;
        }

        /// <summary>
        /// Builds the invoice XML for one receipt, saves it in the download folder and returns the
        /// full file path; an existing file with the same name is replaced.
        /// </summary>
        public string GenerateReceiptExport(Receipt receipt,IEnumerable<Tax> taxList)
        {
            var xmlDoc = new XmlDocument();
            var invoice = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("invoice"));
            invoice.SetAttribute("generator_info", _context.CompanyName);
            invoice.SetAttribute("generating_system", "Blitz!Kasse-Export");
            invoice.SetAttribute("description", "Datev Import Invoices");
            invoice.SetAttribute("version", "3.0");
            invoice.SetAttribute("xml_data", "Kopie nur zur Verbuchung berechtigt nicht zum Vorsteuerabzug");
            invoice.SetAttribute("xsi:schemaLocation", "http://xml.datev.de/bedi/tps/invoice/v030 Belegverwaltung_online_invoice_v030.xsd");
            invoice.SetAttribute("xmlns", "http://xml.datev.de/bedi/tps/invoice/v030");
            invoice.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            var invoiceInfo = (XmlElement)invoice.AppendChild(xmlDoc.CreateElement("Invoice_info"));
            // Both invoice_date and delivery_date take the machine's local date at the time of
            // export, not the receipt's own date, so exporting the same receipt on another day
            // writes other dates.
            invoiceInfo.SetAttribute("invoice_date",DateTime.Now.ToString("yyyy-MM-dd"));
            invoiceInfo.SetAttribute("invoice_type", receipt.IsReversal ? "Gutschrift/Rechnungskorrektur" : "Rechnung");
            invoiceInfo.SetAttribute("delivery_date",DateTime.Now.ToString("yyyy-MM-dd"));
            invoiceInfo.SetAttribute("invoice_id", receipt.ReceiptNumber);
            // drawee_no is the receipt number minus one, so "1005" gives "1004" and "0" gives
            // "-1". int.Parse throws FormatException for a non-numeric ReceiptNumber, which
            // happens before anything is saved.
            invoiceInfo.SetAttribute("drawee_no", (int.Parse(receipt.ReceiptNumber) - 1).ToString());
            var accountingInfo = (XmlElement)invoice.AppendChild(xmlDoc.CreateElement("accounting_info"));
            accountingInfo.SetAttribute("booking_text", "Erlöse");
            var invoiceParty = (XmlElement)invoice.AppendChild(xmlDoc.CreateElement("invoice_party"));
            var invoiceAdress = (XmlElement)invoiceParty.AppendChild(xmlDoc.CreateElement("address"));
            // Every field of the invoice party address carries the same fixed literal, and its
            // booking account number is "0".
            invoiceAdress.SetAttribute("street", "Sofortverkauf");
            invoiceAdress.SetAttribute("name", "Sofortverkauf");
            invoiceAdress.SetAttribute("zip", "Sofortverkauf");
            invoiceAdress.SetAttribute("city", "Sofortverkauf");
            invoiceAdress.SetAttribute("party_id", "Sofortverkauf");
            var bookingInfoBp = (XmlElement) invoiceParty.AppendChild(xmlDoc.CreateElement("booking_info_bp"));
            bookingInfoBp.SetAttribute("bp_account_no","0");
            var supplierParty = (XmlElement)invoice.AppendChild(xmlDoc.CreateElement("supplier_party"));
            var supplierAdress = (XmlElement)supplierParty.AppendChild(xmlDoc.CreateElement("address"));
            supplierAdress.SetAttribute("street", _context.CompanyAdress);
            supplierAdress.SetAttribute("zip", _context.CompanyZip);
            supplierAdress.SetAttribute("city", _context.CompanyCity);
            supplierAdress.SetAttribute("name", _context.CompanyName);
            supplierAdress.SetAttribute("phone", _context.CompanyPhone);
            var bankAccount = (XmlElement)invoiceParty.AppendChild(xmlDoc.CreateElement("account"));
            bankAccount.SetAttribute("bank_account",_context.InvoiceBankAccount);
            bankAccount.SetAttribute("bank_country", _context.InvoiceBankCountry);
            bankAccount.SetAttribute("bank_code", _context.InvoiceBankCode);
            bankAccount.SetAttribute("bank_name", _context.InvoiceBankName);
            bankAccount.SetAttribute("iban", _context.InvoiceBankIban) ;
            bankAccount.SetAttribute("swiftcode", _context.InvoiceSwiftCode) ;
            // taxList is enumerated once into a list that serves both the per-item account lookups
            // and the totals.
            var taxes = taxList.ToList();

            // Each item gets its own invoice_item_list element directly under invoice, in item
            // order. Numbers use the invariant culture with two decimals, so a decimal point is
            // written whatever the machine locale, and a Count of 3 becomes "3.00".
            foreach (var receiptItem in receipt.ReceiptItems)
            {
                var invoiceItemList = (XmlElement)invoice.AppendChild(xmlDoc.CreateElement("invoice_item_list"));
                invoiceItemList.SetAttribute("description_short", receiptItem.Name);
                invoiceItemList.SetAttribute("quantity", receiptItem.Count.ToString("0.00", CultureInfo.InvariantCulture));
                var priceLineAmount = (XmlElement)invoiceItemList.AppendChild(xmlDoc.CreateElement("price_line_amount"));
                priceLineAmount.SetAttribute("tax", receiptItem.Tax.ToString("0.00", CultureInfo.InvariantCulture));
                // tax_amount and net_price_line_amount come from the CalculatePercentage and
                // CalculateNetSum extensions applied to the item's Price with its Tax rate, while
                // gross_price_line_amount is Price as stored.
                priceLineAmount.SetAttribute("tax_amount",receiptItem.Price.CalculatePercentage(receiptItem.Tax).ToString("0.00", CultureInfo.InvariantCulture));
                priceLineAmount.SetAttribute("gross_price_line_amount",receiptItem.Price.ToString("0.00", CultureInfo.InvariantCulture));
                priceLineAmount.SetAttribute("net_price_line_amount",receiptItem.Price.CalculateNetSum(receiptItem.Tax).ToString("0.00", CultureInfo.InvariantCulture));
                priceLineAmount.SetAttribute("currency", _context.CurrencyName);
                var accountingInfoItem = (XmlElement)invoiceItemList.AppendChild(xmlDoc.CreateElement("accounting_info"));
                // Account number and booking text come from the first tax entry whose TaxValue
                // equals the item's rate exactly. If several entries share a rate, the first one
                // wins. If none matches, both attributes read "missing".
                accountingInfoItem.SetAttribute("account_no", taxes.FirstOrDefault(x => x.TaxValue == receiptItem.Tax)?.Description ?? "missing");
                accountingInfoItem.SetAttribute("booking_text", taxes.FirstOrDefault(x => x.TaxValue == receiptItem.Tax)?.Name ?? "missing");
                
            }
            var totalAmmount = (XmlElement)invoice.AppendChild(xmlDoc.CreateElement("total_ammount"));

            // One tax_line per tax entry, in list order, each summing only the items with exactly
            // that rate. A rate with no items gives "0.00" totals, and items whose rate has no
            // entry appear in no total. Two items at one rate priced 10 and 5 give a gross total
            // of "15.00".
            foreach (var tax in taxes)
            {
                var taxLine = (XmlElement)totalAmmount.AppendChild(xmlDoc.CreateElement("tax_line"));
                taxLine.SetAttribute("tax", tax.TaxValue.ToString("0.00", CultureInfo.InvariantCulture));
                taxLine.SetAttribute("net_price_lineamount",receipt.ReceiptItems.Where(x =>x.Tax == tax.TaxValue).Sum(y => y.Price.CalculateNetSum(y.Tax)).ToString("0.00", CultureInfo.InvariantCulture));
                taxLine.SetAttribute("gross_price_line_amount", receipt.ReceiptItems.Where(x => x.Tax == tax.TaxValue).Sum(y => y.Price).ToString("0.00", CultureInfo.InvariantCulture));
                taxLine.SetAttribute("tax_amount", receipt.ReceiptItems.Where(x => x.Tax == tax.TaxValue).Sum(y => y.Price.CalculatePercentage(y.Tax)).ToString("0.00", CultureInfo.InvariantCulture));
                taxLine.SetAttribute("currency", _context.CurrencyName);
            }

            // The file name ends with the receipt number, so receipt "1005" gives a name ending
            // "No1005.xml".
            var exportFilename = "Datev Export Beleg No" + receipt.ReceiptNumber + ".xml";
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + exportFilename ;
            // Creates the download folder and any missing parents so that Save does not fail on an
            // absent directory; it does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            xmlDoc.Save(path);
            return path;
        }

        /// <summary>
        /// Writes the same invoice document as the single-receipt overload once per receipt, all
        /// into a subfolder named exportName. It returns that folder path with its trailing
        /// separator. Receipts that share a receipt number overwrite each other's file. An
        /// exception on one receipt, such as from int.Parse, ends the loop and leaves the files
        /// saved so far.
        /// </summary>
        public string GenerateReceiptExport(IEnumerable<Receipt> receipts, IEnumerable<Tax> taxList,string exportName)
        {
            // The path ends in a separator so that each file name can be appended directly when
            // saving.
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + exportName + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(directory);
            foreach (var receipt in receipts)
            {
                var xmlDoc = new XmlDocument();
                var invoice = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("invoice"));
                invoice.SetAttribute("generator_info", _context.CompanyName);
                invoice.SetAttribute("generating_system", "Blitz!Kasse-Export");
                invoice.SetAttribute("description", "Datev Import Invoices");
                invoice.SetAttribute("version", "3.0");
                invoice.SetAttribute("xml_data",
                    "Kopie nur zur Verbuchung berechtigt nicht zum Vorsteuerabzug");
                invoice.SetAttribute("xsi:schemaLocation",
                    "http://xml.datev.de/bedi/tps/invoice/v030 Belegverwaltung_online_invoice_v030.xsd");
                invoice.SetAttribute("xmlns", "http://xml.datev.de/bedi/tps/invoice/v030");
                invoice.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                var invoiceInfo = (XmlElement) invoice.AppendChild(xmlDoc.CreateElement("Invoice_info"));
                invoiceInfo.SetAttribute("invoice_date", DateTime.Now.ToString("yyyy-MM-dd"));
                invoiceInfo.SetAttribute("invoice_type", receipt.IsReversal ? "Gutschrift/Rechnungskorrektur" : "Rechnung");
                invoiceInfo.SetAttribute("delivery_date", DateTime.Now.ToString("yyyy-MM-dd"));
                invoiceInfo.SetAttribute("invoice_id", receipt.ReceiptNumber);
                invoiceInfo.SetAttribute("drawee_no", (int.Parse(receipt.ReceiptNumber) - 1).ToString());
                var accountingInfo = (XmlElement) invoice.AppendChild(xmlDoc.CreateElement("accounting_info"));
                accountingInfo.SetAttribute("booking_text", "Erlöse");
                var invoiceParty = (XmlElement) invoice.AppendChild(xmlDoc.CreateElement("invoice_party"));
                var invoiceAdress = (XmlElement) invoiceParty.AppendChild(xmlDoc.CreateElement("address"));
                invoiceAdress.SetAttribute("street", "Sofortverkauf");
                invoiceAdress.SetAttribute("name", "Sofortverkauf");
                invoiceAdress.SetAttribute("zip", "Sofortverkauf");
                invoiceAdress.SetAttribute("city", "Sofortverkauf");
                invoiceAdress.SetAttribute("party_id", "Sofortverkauf");
                var bookingInfoBp = (XmlElement) invoiceParty.AppendChild(xmlDoc.CreateElement("booking_info_bp"));
                bookingInfoBp.SetAttribute("bp_account_no", "0");
                var supplierParty = (XmlElement) invoice.AppendChild(xmlDoc.CreateElement("supplier_party"));
                var supplierAdress = (XmlElement) supplierParty.AppendChild(xmlDoc.CreateElement("address"));
                supplierAdress.SetAttribute("street", _context.CompanyAdress);
                supplierAdress.SetAttribute("zip", _context.CompanyZip);
                supplierAdress.SetAttribute("city", _context.CompanyCity);
                supplierAdress.SetAttribute("name", _context.CompanyName);
                supplierAdress.SetAttribute("phone", _context.CompanyPhone);
                var bankAccount = (XmlElement) invoiceParty.AppendChild(xmlDoc.CreateElement("account"));
                bankAccount.SetAttribute("bank_account", _context.InvoiceBankAccount);
                bankAccount.SetAttribute("bank_country", _context.InvoiceBankCountry);
                bankAccount.SetAttribute("bank_code", _context.InvoiceBankCode);
                bankAccount.SetAttribute("bank_name", _context.InvoiceBankName);
                bankAccount.SetAttribute("iban", _context.InvoiceBankIban);
                bankAccount.SetAttribute("swiftcode", _context.InvoiceSwiftCode);
                // taxList is enumerated again for every receipt, so it must yield the same entries
                // each time it is enumerated.
                var taxes = taxList.ToList();

                foreach (var receiptItem in receipt.ReceiptItems)
                {
                    var invoiceItemList = (XmlElement) invoice.AppendChild(xmlDoc.CreateElement("invoice_item_list"));
                    invoiceItemList.SetAttribute("description_short", receiptItem.Name);
                    invoiceItemList.SetAttribute("quantity", receiptItem.Count.ToString("0.00", CultureInfo.InvariantCulture));
                    var priceLineAmount = (XmlElement) invoiceItemList.AppendChild(xmlDoc.CreateElement("price_line_amount"));
                    priceLineAmount.SetAttribute("tax", receiptItem.Tax.ToString("0.00", CultureInfo.InvariantCulture));
                    priceLineAmount.SetAttribute("tax_amount",
                        receiptItem.Price.CalculatePercentage(receiptItem.Tax).ToString("0.00", CultureInfo.InvariantCulture));
                    priceLineAmount.SetAttribute("gross_price_line_amount", receiptItem.Price.ToString("0.00", CultureInfo.InvariantCulture));
                    priceLineAmount.SetAttribute("net_price_line_amount",
                        receiptItem.Price.CalculateNetSum(receiptItem.Tax).ToString("0.00", CultureInfo.InvariantCulture));
                    priceLineAmount.SetAttribute("currency", _context.CurrencyName);
                    var accountingInfoItem =
                        (XmlElement) invoiceItemList.AppendChild(xmlDoc.CreateElement("accounting_info"));
                    accountingInfoItem.SetAttribute("account_no",
                        taxes.FirstOrDefault(x => x.TaxValue == receiptItem.Tax)?.Description ?? "missing");
                    accountingInfoItem.SetAttribute("booking_text",
                        taxes.FirstOrDefault(x => x.TaxValue == receiptItem.Tax)?.Name ?? "missing");
                }

                var totalAmmount = (XmlElement) invoice.AppendChild(xmlDoc.CreateElement("total_ammount"));

                foreach (var tax in taxes)
                {
                    var taxLine = (XmlElement) totalAmmount.AppendChild(xmlDoc.CreateElement("tax_line"));
                    taxLine.SetAttribute("tax", tax.TaxValue.ToString("0.00", CultureInfo.InvariantCulture));
                    taxLine.SetAttribute("net_price_lineamount",
                        receipt.ReceiptItems.Where(x => x.Tax == tax.TaxValue)
                            .Sum(y => y.Price.CalculateNetSum(y.Tax))
                            .ToString("0.00", CultureInfo.InvariantCulture));
                    taxLine.SetAttribute("gross_price_line_amount",
                        receipt.ReceiptItems.Where(x => x.Tax == tax.TaxValue).Sum(y => y.Price).ToString("0.00", CultureInfo.InvariantCulture));
                    taxLine.SetAttribute("tax_amount",
                        receipt.ReceiptItems.Where(x => x.Tax == tax.TaxValue)
                            .Sum(y => y.Price.CalculatePercentage(y.Tax))
                            .ToString("0.00", CultureInfo.InvariantCulture));
                    taxLine.SetAttribute("currency", _context.CurrencyName);
                }

                var exportFilename = "Datev Export Beleg No" + receipt.ReceiptNumber + ".xml";
                xmlDoc.Save(directory + exportFilename);
            }
            return directory;
        }

        /// <summary>
        /// Writes a cash ledger file per receipt into a subfolder named reportNo, then a
        /// document.xml in that folder that lists every ledger file. It returns the folder path
        /// without its trailing separator. reportClosingDate and reportNo go into the header
        /// exactly as given.
        /// </summary>
        public string CreateLedgerExport(IEnumerable<Receipt> receipts, string reportClosingDate, string reportNo)
        {
            var list = receipts.ToList();
           

            var receiptTotal = list.Sum(x => x.Summ);
            var directory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                            Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar +
                            reportNo + Path.DirectorySeparatorChar;
            // The folder has to exist before the loop runs, because CreateCashLedger saves into it
            // without creating it.
            Directory.CreateDirectory(directory);
            var xmlDocument = new XmlDocument();
            var archive = (XmlElement) xmlDocument.AppendChild(xmlDocument.CreateElement("archive"));
            archive.SetAttribute("version", "4.0");
            archive.SetAttribute("generatingSystem","Blitz!Kasse");
            archive.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            archive.SetAttribute("xmlns", "http://xml.datev.de/bedi/tps/document/v04.0");
            archive.SetAttribute("xsi:schemaLocation", "http://xml.datev.de/bedi/tps/document/v04.0 Document_v040.xsd");
            var header = (XmlElement)archive.AppendChild(xmlDocument.CreateElement("header"));
            header.AppendChild(xmlDocument.CreateElement("date")).InnerText = reportClosingDate;
            header.AppendChild(xmlDocument.CreateElement("description")).InnerText = reportNo;
            header.AppendChild(xmlDocument.CreateElement("clientName")).InnerText = _context.CompanyName;
            var content = (XmlElement)archive.AppendChild(xmlDocument.CreateElement("content"));
            // count starts at 1 and grows with each receipt, so ledger file names differ even for
            // receipts on the same day, ending in "1.xml", "2.xml" and so on in receipt order.
            var count = 1;
            foreach (var receipt in list)
            {
                // The receipt's own Summ becomes the consolidated amount, and reportNo is passed
                // as the folder name; the returned value is a bare file name, not a path.
                var cashLedgerDataFile = CreateCashLedger(receipt, receipt.Summ, count,reportNo);

                count++;
                var document = (XmlElement) content.AppendChild(xmlDocument.CreateElement("document"));
                var extension = (XmlElement) document.AppendChild(xmlDocument.CreateElement("extension"));
                extension.SetAttribute("xsi:type", "cashLedger");
                // datafile holds only the file name, which names the ledger file saved in the same
                // folder as document.xml.
                extension.SetAttribute("datafile",cashLedgerDataFile);
                var kassenPeriode = (XmlElement) extension.AppendChild(xmlDocument.CreateElement("property"));
                kassenPeriode.SetAttribute("key", "1");
                // Property "1" holds the receipt month as "yyyy-MM", taken from its Date through
                // DateUtility.FromMillisecondEpoch; property "3" holds a fixed literal.
                kassenPeriode.SetAttribute("value", DateUtility.FromMillisecondEpoch(new DateTime(), receipt.Date).ToString("yyyy-MM"));
                var kasse = (XmlElement)extension.AppendChild(xmlDocument.CreateElement("property"));
                kasse.SetAttribute("key", "3");
                kasse.SetAttribute("value","Kasse");
            }
            xmlDocument.Save(directory + Path.DirectorySeparatorChar+"document.xml");
            // The trailing separator is trimmed, so the caller receives the folder path without
            // one.
            return directory.TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Builds the ledger document for one receipt, saves it into the exportName folder and
        /// returns its file name. It builds the path itself, so exportName must match the folder
        /// the caller created, otherwise Save throws DirectoryNotFoundException. Because it is
        /// static it cannot read the config, so its currency codes are the fixed "EUR" rather than
        /// CurrencyName.
        /// </summary>
        private static string CreateCashLedger(Receipt toExport, double consolidated, int count,string exportName)
        {
            var xmlDocument = new XmlDocument();
            var ledgerImport = (XmlElement) xmlDocument.AppendChild(xmlDocument.CreateElement("LedgerImport"));
            ledgerImport.SetAttribute("version", "4.0");
            ledgerImport.SetAttribute("generator_info", "Blitz!Kasse-Export");
            ledgerImport.SetAttribute("generating_system", "Blitz!Kasse");
            ledgerImport.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            ledgerImport.SetAttribute("xmlns", "http://xml.datev.de/bedi/tps/document/v04.0");
            ledgerImport.SetAttribute("xsi:schemaLocation", "http://xml.datev.de/bedi/tps/document/v04.0 Document_v040.xsd");


            var consolidate = (XmlElement)ledgerImport.AppendChild(xmlDocument.CreateElement("consolidate"));
            consolidate.SetAttribute("consolidateAmount", consolidated.ToString("0.00", CultureInfo.InvariantCulture));
            // consolidatedDate takes the receipt's StringDate unchanged, whereas each item's date
            // below is converted from its Date and reformatted.
            consolidate.SetAttribute("consolidatedDate", toExport.StringDate);
            consolidate.SetAttribute("consolidatedCurrencyCode", "EUR");




            // One cashLedger element per item, in item order, under the single consolidate
            // element; a receipt with no items produces a consolidate element with no children.
            foreach (var receiptItem in toExport.ReceiptItems)
            {
                var cashLedger = (XmlElement) consolidate.AppendChild(xmlDocument.CreateElement("cashLedger"));
                cashLedger.AppendChild(xmlDocument.CreateElement("date")).InnerText =
                    DateUtility.FromMillisecondEpoch(new DateTime(), receiptItem.Date).ToString("yyyy-MM-dd");
                cashLedger.AppendChild(xmlDocument.CreateElement("ammount")).InnerText = receiptItem.Price.ToString("0.00", CultureInfo.InvariantCulture);
                cashLedger.AppendChild(xmlDocument.CreateElement("tax")).InnerText = receiptItem.Tax.ToString("0.00", CultureInfo.InvariantCulture);
                cashLedger.AppendChild(xmlDocument.CreateElement("information")).InnerText = receiptItem.Name;
                cashLedger.AppendChild(xmlDocument.CreateElement("currencyCode")).InnerText = "EUR";
                cashLedger.AppendChild(xmlDocument.CreateElement("invoiceId")).InnerText = receiptItem.OrderIdName;
                cashLedger.AppendChild(xmlDocument.CreateElement("bokingText")).InnerText = receiptItem.CategoryName;

            }
            // The name is "Kasse_" followed by the receipt date as day, abbreviated month name and
            // four-digit year, then count. No culture is passed, so the month abbreviation follows
            // the current culture.
            var code = "Kasse_" + DateUtility.FromMillisecondEpoch(new DateTime(), toExport.Date).ToString("ddMMMyyyy") + count + ".xml";
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseDownloads" + Path.DirectorySeparatorChar + exportName + Path.DirectorySeparatorChar + code;

            xmlDocument.Save(path);
            
            return code;

        }
    }
}
