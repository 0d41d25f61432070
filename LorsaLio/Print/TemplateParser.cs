/*
 * Fills report and receipt templates, turns them into printer or customer-display bytes, and
 * routes order items to the printers assigned to their categories. Report methods fill bracketed
 * placeholders from a DrawerPullModule model. GetRawPrint, or an inline copy of its loop, then
 * splits each line at [({NAME})] markers and <br> tags and emits the driver's command bytes or
 * PC437 text. Most methods take the driver from StaticConfig.DefaultPrinterId, and several treat 0
 * as the first known driver. Balance and countermand methods map each printer name to its items
 * before rendering. Apart from SendToTcp and the display file writes, the bytes are returned to
 * the caller.
 */
using LorsaLio.Data.DbAdapter;
using LorsaLio.Module;
using LorsaLio.Utility;
using LorsaLio.WebModel;
using IxnoNo;
using IxnoNo.Wrappers;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LorsaLio.Print
{
    /// <summary>
    /// Static helper with no fields. Each method builds its own ReceiptTemplateParser and byte
    /// list, so calls share state only through StaticHelpers.StaticConfig, the modules they query
    /// and the files they read.
    /// </summary>
    public class TemplateParser
    {
        /// <summary>
        /// Builds the drawer-pull report from the DrawerPullTemplate lines. The receipt range comes
        /// from the first and last entries of drawerPull.Receipts, and the totals come from the
        /// DrawerPullModule model for that range. fakeStartCash is printed as given for
        /// [STARTCASHINCASHBOX], and pressReport, when supplied, adds a block after the
        /// [CUSTOMBARCODE] line. Failures in printer lookup or byte building return null. Earlier
        /// failures, such as an empty Receipts list or a non-numeric receipt number, reach the
        /// caller.
        /// </summary>
        public static async Task<byte[]> GetDrawerPullBytes(DrawerPull drawerPull, float fakeStartCash = 0f, PressReportModel pressReport = null)
        {

            // DrawerPullTemplate supplies the unfilled lines and readyTemplate collects the
            // output. The output can hold more lines than the input, because list placeholders
            // expand into one line per model entry.
            var blankTemplate = new ReceiptTemplateParser().DrawerPullTemplate();
            var readyTemplate = new List<string>();

            // Receipt numbers are strings, and int.Parse throws on any that is not a plain
            // integer. The list order is not relied on: if the first entry is 120 and the last is
            // 95, the two are swapped so the module is queried for 95..120.
            var firstReceipt = int.Parse(drawerPull.Receipts.First().ReceiptNumber);
            var lastReceipt = int.Parse(drawerPull.Receipts.Last().ReceiptNumber);
            if (firstReceipt > lastReceipt)
            {
                var r = firstReceipt;
                firstReceipt = lastReceipt;
                lastReceipt = r;
            }
            // GetDrawerPull returns a sequence and only its first model is used. An empty result
            // throws here, outside the try block at the end of the method.
            var model = (await DrawerPullModule.GetDrawerPull(StaticHelpers.StaticConfig, firstReceipt, lastReceipt)).First();
            var totalPrice = float.Parse(DirectSqlToDataTable.ReturnTable("SELECT sum(summ) as summe FROM storage.tbl_paymentreceipts where bonnumber>=" + firstReceipt + " and bonnumber<=" + lastReceipt).Rows[0]["summe"].ToString());

            // Each template line is handled once. A few placeholders cause the line to be replaced
            // or dropped immediately. Every other line gets all scalar placeholders filled, and
            // then at most one list placeholder in the else-if chain decides what is added.
            foreach (var csv in blankTemplate)
            {
                var text = csv;
                if (text.Contains("[TOTALTAX]"))
                {
                    var totalTax = 0f;
                    var productGroup = drawerPull.SoldProducts.Where(x => x.CategoryId != -20)
                        .GroupBy(item => new
                        {
                            item.Tax
                        }, item => item, (relation, items) => new
                        {
                            TaxName = relation.Tax,
                            TaxValue = items.Sum(y => y.Price)
                        });

                    foreach (var relation in productGroup)
                    {
                        if (relation.TaxName == 0)
                            continue;
                        totalTax += relation.TaxValue - relation.TaxValue / (100 + relation.TaxName) * 100;
                    }

                    if (productGroup.Count() == 1 && totalTax < totalPrice - totalPrice / (100 + productGroup.First().TaxName) * 100)
                    {
                        totalTax = totalPrice - totalPrice / (100 + productGroup.First().TaxName) * 100;
                    }
                    // The printed tax total is the sum of TaxTotal over the model's per-rate
                    // entries, right-aligned in 12 characters with two decimals, so 38.1 prints as
                    // seven spaces and 38.10. The loop then moves to the next line, so no other
                    // placeholder on a [TOTALTAX] line is filled.
                    readyTemplate.Add(text.Replace("[TOTALTAX]",
                        $"{model.Entries.Sum(x => x.TaxTotal), 12:########0.00}"));
                    continue;

                }
                // Lines that contain either of these two placeholders are left out of the output
                // entirely.
                if (text.Contains("[TOTALTAXPRICESTORNO]"))
                {
                    continue;
                }
                if (text.Contains("[TOTALSTORNOPRODUCTSCOUNT]"))
                {
                    continue;
                }

                // Every remaining line goes through the whole chain of replacements whether or not
                // it holds the placeholders. string.Replace returns the line unchanged when the
                // token is absent.
                text = text.Replace("[REPORTSNUMBER]", drawerPull.ReportNumber.ToString());
                text = text.Replace("[USERNAME]", drawerPull.UserName);
                text = text.Replace("[DEVICEID]", "PC");
                // StartDate and EndDate pass through DateUtility.FromMillisecondEpoch and are
                // printed with DateTime.ToString, so their layout follows the current culture.
                text = text.Replace("[STARTDATE]", DateUtility.FromMillisecondEpoch(default(DateTime), drawerPull.StartDate).ToString());
                text = text.Replace("[ENDDATE]", DateUtility.FromMillisecondEpoch(default(DateTime), drawerPull.EndDate).ToString());

                // The currency setting is fetched again for every template line that reaches this
                // point, one module call per line. If the lookup returns null, reading Value
                // throws, and nothing in this method catches that.
                var currencyName = await SettingsParameterModule.GetSettingsParameterByName("CURRENCY_NAME");

                text = text.Replace("[CURRENCYSNAME]", currencyName.Value);
                // Money placeholders use ########0.00 in a 12-character right-aligned field. That
                // means at least one integer digit and exactly two rounded decimals, so 1234.567
                // becomes 1234.57 after five spaces. A value wider than 12 characters is printed
                // in full and shifts the column. The decimal separator follows the current
                // culture.
                text = text.Replace("[TOTALPRICECASHPAYMENT]", $"{model.CashSum, 12:########0.00}");
                text = text.Replace("[TOTALTAXCASHPAYMENT]", $"{model.TaxSum, 12:########0.00}");
                text = text.Replace("[TOTALPRICEECPAYMENT]", $"{model.ElectronicCashSum, 12:########0.00}");
                text = text.Replace("[TOTALTAXECPAYMENT]", $"{model.EcTax, 12:########0.00}");
                text = text.Replace("[TOTALPRICESTORNO]", $"{model.CanceledSum, 12:########0.00}");
                // Counts use ###########0: a whole number with no decimals in the same
                // 12-character field, so 7 prints as eleven spaces and then 7.
                text = text.Replace("[TOTALINVOICESCOUNT]", $"{model.ReceiptsCount, 12:###########0}");
                text = text.Replace("[TOTALSOLDPRODUCTSCOUNT]", $"{model.ProductsCount, 12:###########0}");
                text = text.Replace("[TOTALINPUTMONEYCOUNT]", $"{model.InputCount, 12:###########0}");
                text = text.Replace("[TOTALINPUTMONEY]", $"{model.InputSum, 12:########0.00}");
                text = text.Replace("[TOTALOUTPUTMONEYCOUNT]", $"{model.OutputCount, 12:###########0}");
                text = text.Replace("[TOTALOUTPUTMONEY]", $"{model.OutputSum, 12:########0.00}");
                text = text.Replace("[STARTCASHINCASHBOX]", $"{fakeStartCash, 12:########0.00}");
                text = text.Replace("[CASHINCASHBOX]", $"{model.CashInDrawer, 12:########0.00}");
                // The receipt-number placeholders print the stored strings in list order. They
                // show the unswapped ends even when the query range above was swapped.
                text = text.Replace("[STARTBONNUMBER]", drawerPull.Receipts.First().ReceiptNumber);
                text = text.Replace("[ENDBONNUMBER]", drawerPull.Receipts.Last().ReceiptNumber);

                // [LINE], [TAB] and [DOUBLELINE] expand to fixed runs of underscores, four spaces
                // and equals signs. The printer renders these as ordinary characters.
                text = text.Replace("[LINE]", "_________________________________________");
                text = text.Replace("[TAB]", "    ");
                text = text.Replace("[DOUBLELINE]", "=======================================");

                // Only the first matching branch of this chain runs, so a line holding both
                // [TOTALPRICE] and [HEADER] is treated as a price line. [TOTALPRICEWITHOUTTAX]
                // does not trigger this test, because in that token TOTALPRICE is not followed by
                // a closing bracket.
                if (text.Contains("[TOTALPRICE]"))
                {
                    readyTemplate.Add(text.Replace("[TOTALPRICE]",
                        $"{model.SumTaxed, 12:########0.00}"));
                }
                else if (text.Contains("[CUSTOMBARCODE]"))
                {
                    // The barcode line is kept with its marker removed, and the optional press
                    // block follows it.
                    readyTemplate.Add(text.Replace("[CUSTOMBARCODE]", ""));
                    if (pressReport != null)
                    {
                        // The press dates are parsed with DateTime.Parse under the current culture
                        // and reprinted as day.month.year with 24-hour time. If parsing or any
                        // entry throws, the exception is swallowed and the lines added before the
                        // failure stay in the report.
                        try
                        {
                            readyTemplate.Add("Presseartikel v.: " + DateTime.Parse(pressReport.StartDate).ToString("dd.MM.yyyy HH:mm:ss"));
                            readyTemplate.Add("<br>");
                            readyTemplate.Add("             Bis: " + DateTime.Parse(pressReport.EndDate).ToString("dd.MM.yyyy HH:mm:ss"));
                            readyTemplate.Add("<br>");
                            readyTemplate.Add("<br>");
                            readyTemplate.Add("<br>");
                            // Each press entry adds a name, barcode and tax line, two breaks, and
                            // a line of three amounts. Those amounts use N2, which includes the
                            // culture's group separator, unlike the fixed 12-character formats
                            // elsewhere.
                            foreach (var entry in pressReport.SingleEntries)
                            {
                                readyTemplate.Add(entry.Name + " " + entry.Barcode + " " + entry.Tax.ToString());
                                readyTemplate.Add("<br>");
                                readyTemplate.Add("<br>");
                                readyTemplate.Add("Netto: " + entry.TaxTotal.ToString("N2") + " Steuer: " + (entry.Sum - entry.TaxTotal).ToString("N2") + " Brutto: " + entry.Sum.ToString("N2"));
                            }
                            readyTemplate.Add("<br>");
                        }
                        catch (Exception e)
                        {

                        }

                    }
                }
                else if (text.Contains("[HEADER]"))
                {

                    // The marker line is added first, then the header file is copied in line by
                    // line, followed by a break. If the file cannot be opened, the StreamReader
                    // constructor throws and the outer catch swallows it. The loop then moves on
                    // with only the marker line added and no break. A read error partway through
                    // keeps the lines read so far and still adds the break.
                    try
                    {
                        readyTemplate.Add(text.Replace("[HEADER]", ""));
                        // The header file is Bon_header.tpl in a Templates folder under a settings
                        // folder in the current user's Documents folder. The path is rebuilt for
                        // every header line.
                        using (var sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_header.tpl"))
                        {
                            try
                            {
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                    readyTemplate.Add(line);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        readyTemplate.Add("<br>");
                        continue;
                    }
                    catch (Exception e)
                    {
                    }

                }
                else if (text.Contains("[TOTALPRICEWITHOUTTAX]"))
                {
                    readyTemplate.Add(text.Replace("[TOTALPRICEWITHOUTTAX]",
                        $"{model.SumWithoutTax, 12:########0.00}"));
                }
                else if (text.Contains("[TOTALSUMMSPROTAX]"))
                {
                    // Each per-rate entry becomes its own line: the rate, a percent sign, four
                    // spaces and the 12-wide gross sum, ending in <br> so the renderer emits a
                    // line feed. TaxValue 19 with WithTaxSum 119 gives 19% followed by ten spaces
                    // and 119.00. The marker line itself is not added, so other text on it is
                    // lost. An empty Entries list adds nothing.
                    readyTemplate.AddRange(model.Entries.Select(row => row.TaxValue + "%    " + $"{row.WithTaxSum, 12:########0.00}" + "<br>"));
                }
                else if (text.Contains("[ABSOLUTEVALUESPROTAX]"))
                {
                    // Same layout as the gross-sum list, but each rate shows its TaxTotal.
                    readyTemplate.AddRange(model.Entries.Select(row => row.TaxValue + "%    " + $"{row.TaxTotal, 12:########0.00}" + "<br>"));
                }
                else if (text.Contains("[TOTALCATEGORIESSTATISTIC]"))
                {
                    // The 12-wide sum follows the category name directly with no separator, so a
                    // long name pushes the amount to the right instead of being cut.
                    readyTemplate.AddRange(model.CategoryEntries.Select(row => row.CategoryName + $"{row.CategorySum, 12:########0.00}" + "<br>"));
                }
                else
                {
                    // Lines without a list marker are added after the scalar replacements. An
                    // unknown placeholder stays as literal text and is printed.
                    readyTemplate.Add(text);
                }
            }


            // A DefaultPrinterId of 0 takes the first driver from the full list, and an empty list
            // makes First throw. Any other id is looked up directly.
            try
            {
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();
                    return GetRawPrint(readyTemplate, printer);
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
                return GetRawPrint(readyTemplate, printerDriver);
            }
            catch (Exception e)
            {
                // Every failure inside this block, from the driver lookup through GetRawPrint,
                // reaches the caller only as a null result.
                return null;
            }
        }

        /// <summary>
        /// Produces the statistic report from StatisticTemplate. Receipt-range handling, model
        /// query, placeholder filling and printer choice are the same as in GetDrawerPullBytes.
        /// There is no [CUSTOMBARCODE] branch and no press block, so a line with that marker
        /// reaches the final else and is printed with the marker text still in it.
        /// </summary>
        public static async Task<byte[]> GetStatisticBytes(DrawerPull drawerPull, float fakeStartCash = 0f)
        {
            var blankTemplate = new ReceiptTemplateParser().StatisticTemplate();
            var readyTemplate = new List<string>();

            // The same parsing and swap apply, so a range listed from 300 down to 250 is queried
            // as 250..300.
            var firstReceipt = int.Parse(drawerPull.Receipts.First().ReceiptNumber);
            var lastReceipt = int.Parse(drawerPull.Receipts.Last().ReceiptNumber);
            if (firstReceipt > lastReceipt)
            {
                var r = firstReceipt;
                firstReceipt = lastReceipt;
                lastReceipt = r;
            }
            var model = (await DrawerPullModule.GetDrawerPull(StaticHelpers.StaticConfig, firstReceipt, lastReceipt)).First();
            var totalPrice = float.Parse(DirectSqlToDataTable.ReturnTable("SELECT sum(summ) as summe FROM storage.tbl_paymentreceipts where bonnumber>=" + firstReceipt + " and bonnumber<=" + lastReceipt).Rows[0]["summe"].ToString());

            // Each line goes through the same sequence as in GetDrawerPullBytes. [TOTALTAX] lines
            // and the two dropped markers are handled first and skip all later replacements.
            foreach (var templateLine in blankTemplate)
            {
                var csv = templateLine;
                if (csv.Contains("[TOTALTAX]"))
                {
                    var totalTax = 0f;
                    var productGroup = drawerPull.SoldProducts
                        .GroupBy(item => new
                        {
                            item.Tax
                        }, item => item, (relation, items) => new
                        {
                            TaxName = relation.Tax,
                            TaxValue = items.Sum(y => y.Price)
                        });

                    foreach (var relation in productGroup)
                    {
                        if (relation.TaxName == 0)
                            continue;
                        totalTax += relation.TaxValue - relation.TaxValue / (100 + relation.TaxName) * 100;
                    }

                    if (productGroup.Count() == 1 && totalTax < totalPrice - totalPrice / (100 + productGroup.First().TaxName) * 100)
                    {
                        totalTax = totalPrice - totalPrice / (100 + productGroup.First().TaxName) * 100;
                    }
                    // As in the drawer pull, the printed figure is the model's summed TaxTotal, in
                    // the 12-character money format.
                    readyTemplate.Add(csv.Replace("[TOTALTAX]",
                        $"{model.Entries.Sum(x => x.TaxTotal), 12:########0.00}"));
                    continue;

                }
                if (csv.Contains("[TOTALTAXPRICESTORNO]"))
                {
                    continue;
                }
                if (csv.Contains("[TOTALSTORNOPRODUCTSCOUNT]"))
                {
                    continue;
                }

                csv = csv.Replace("[REPORTSNUMBER]", drawerPull.ReportNumber.ToString());
                csv = csv.Replace("[USERNAME]", drawerPull.UserName);
                csv = csv.Replace("[DEVICEID]", "PC");
                csv = csv.Replace("[STARTDATE]", DateUtility.FromMillisecondEpoch(default(DateTime), drawerPull.StartDate).ToString());
                csv = csv.Replace("[ENDDATE]", DateUtility.FromMillisecondEpoch(default(DateTime), drawerPull.EndDate).ToString());

                // Fetched once per template line here too. A null setting throws outside any
                // catch.
                var currencyName = await SettingsParameterModule.GetSettingsParameterByName("CURRENCY_NAME");

                csv = csv.Replace("[CURRENCYSNAME]", currencyName.Value);
                csv = csv.Replace("[TOTALPRICECASHPAYMENT]", $"{model.CashSum, 12:########0.00}");
                csv = csv.Replace("[TOTALTAXCASHPAYMENT]", $"{model.TaxSum, 12:########0.00}");
                csv = csv.Replace("[TOTALPRICEECPAYMENT]", $"{model.ElectronicCashSum, 12:########0.00}");
                csv = csv.Replace("[TOTALTAXECPAYMENT]", $"{model.EcTax, 12:########0.00}");
                csv = csv.Replace("[TOTALPRICESTORNO]", $"{model.CanceledSum, 12:########0.00}");
                csv = csv.Replace("[TOTALINVOICESCOUNT]", $"{model.ReceiptsCount, 12:###########0}");
                csv = csv.Replace("[TOTALSOLDPRODUCTSCOUNT]", $"{model.ProductsCount, 12:###########0}");
                csv = csv.Replace("[TOTALINPUTMONEYCOUNT]", $"{model.InputCount, 12:###########0}");
                csv = csv.Replace("[TOTALINPUTMONEY]", $"{model.InputSum, 12:########0.00}");
                csv = csv.Replace("[TOTALOUTPUTMONEYCOUNT]", $"{model.OutputCount, 12:###########0}");
                csv = csv.Replace("[TOTALOUTPUTMONEY]", $"{model.OutputSum, 12:########0.00}");
                csv = csv.Replace("[STARTCASHINCASHBOX]", $"{fakeStartCash, 12:########0.00}");
                csv = csv.Replace("[CASHINCASHBOX]", $"{model.CashInDrawer, 12:########0.00}");
                // Receipt numbers are printed in list order, not in the swapped query order.
                csv = csv.Replace("[STARTBONNUMBER]", drawerPull.Receipts.First().ReceiptNumber);
                csv = csv.Replace("[ENDBONNUMBER]", drawerPull.Receipts.Last().ReceiptNumber);

                csv = csv.Replace("[LINE]", "_________________________________________");
                csv = csv.Replace("[TAB]", "    ");
                csv = csv.Replace("[DOUBLELINE]", "=======================================");

                if (csv.Contains("[TOTALPRICE]"))
                {
                    readyTemplate.Add(csv.Replace("[TOTALPRICE]",
                        $"{model.SumTaxed, 12:########0.00}"));
                }
                else if (csv.Contains("[HEADER]"))
                {

                    // Header handling matches GetDrawerPullBytes: a missing header file leaves
                    // just the marker line and skips the trailing break.
                    try
                    {
                        readyTemplate.Add(csv.Replace("[HEADER]", ""));
                        using (var sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_header.tpl"))
                        {
                            try
                            {
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                    readyTemplate.Add(line);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        readyTemplate.Add("<br>");
                        continue;
                    }
                    catch (Exception e)
                    {
                    }

                }
                else if (csv.Contains("[TOTALPRICEWITHOUTTAX]"))
                {
                    readyTemplate.Add(csv.Replace("[TOTALPRICEWITHOUTTAX]",
                        $"{model.SumWithoutTax, 12:########0.00}"));
                }
                else if (csv.Contains("[TOTALSUMMSPROTAX]"))
                {
                    // Per-rate and category lines replace the marker line completely, with one
                    // output line per model entry. An empty list adds nothing.
                    readyTemplate.AddRange(model.Entries.Select(row => row.TaxValue + "%    " + $"{row.WithTaxSum, 12:########0.00}" + "<br>"));
                }
                else if (csv.Contains("[ABSOLUTEVALUESPROTAX]"))
                {
                    readyTemplate.AddRange(model.Entries.Select(row => row.TaxValue + "%    " + $"{row.TaxTotal, 12:########0.00}" + "<br>"));
                }
                else if (csv.Contains("[TOTALCATEGORIESSTATISTIC]"))
                {
                    readyTemplate.AddRange(model.CategoryEntries.Select(row => row.CategoryName + $"{row.CategorySum, 12:########0.00}" + "<br>"));
                }
                else
                {
                    readyTemplate.Add(csv);
                }
            }

            // Printer choice and the null-on-failure rule are the same as in GetDrawerPullBytes.
            try
            {
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();
                    return GetRawPrint(readyTemplate, printer);
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
                return GetRawPrint(readyTemplate, printerDriver);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the position of the first [keyword] in input. keyword goes into the pattern
        /// unescaped, so regex characters in it act as regex syntax: with keyword A|B, both [A] and
        /// [B] match. When nothing matches, the failed Match reports Index 0, which looks the same
        /// as a match at the very start.
        /// </summary>
        public static int ParseBrackets(string input, string keyword)
        {
            var pattern = @"\[(" + keyword + @")\]";
            return Regex.Match(input, pattern).Index;
        }

        /// <summary>
        /// Splits input at every [splitter]. Because the pattern has a capture group, Regex.Split
        /// also puts the captured text into the result, so a[X]b split on X gives a, X and b.
        /// splitter is unescaped, as keyword is in ParseBrackets.
        /// </summary>
        public static string[] SplitBrackets(string input, string splitter)
        {
            var pattern = @"\[(" + splitter + @")\]";
            return Regex.Split(input, pattern);
        }

        /// <summary>
        /// Returns the text inside each pair of square brackets, left to right. The lazy .*? stops
        /// at the first closing bracket, so [A] and [B] give A and B, while [[A]] gives [A. A pair
        /// is not matched across a line break, because . does not match a newline.
        /// </summary>
        public static string[] SquareBracketContents(string input)
        {
            return Regex.Matches(input, @"\[(.*?)\]").OfType<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// Splits a line at markers of the form [({NAME})] and keeps NAME in the result through the
        /// capture group, so abc[({ALIGN_CENTER})]def becomes abc, ALIGN_CENTER and def. NAME may
        /// contain any character except a closing square bracket. A line with no marker returns as
        /// a one-element array. Two adjacent markers leave an empty element between them.
        /// </summary>
        public static string[] SplitSpecial(string input)
        {
            var pattern = @"\[\({([^]]*)\}\)\]";
            return Regex.Split(input, pattern);
        }

        /// <summary>
        /// Splits at &lt;keyword&gt; tags and keeps the captured keyword, so A&lt;br&gt;B split on
        /// br gives A, br and B. The printing loops treat an element equal to br as a line break.
        /// Consecutive tags leave empty elements between them.
        /// </summary>
        public static string[] SplitChevrons(string input, string keyword)
        {
            var pattern = @"\<(" + keyword + @")\>";
            return Regex.Split(input, pattern);
        }

        /// <summary>
        /// Replaces each whole [keyword] token, brackets included, with replace. Regex.Replace
        /// reads a $ in replace as a substitution, so a replacement of $1 inserts the keyword
        /// itself.
        /// </summary>
        public static string ParseBrackets(string input, string keyword, string replace)
        {
            var pattern = @"\[(" + keyword + @")\]";
            return Regex.Replace(input, pattern, replace);
        }

        /// <summary>
        /// Chevron form: &lt;keyword&gt; tags are replaced. The keyword is unescaped and $
        /// substitution applies, as in the bracket form.
        /// </summary>
        public static string ParseChevrons(string input, string keyword, string replace)
        {
            var pattern = @"\<(" + keyword + @")\>";
            return Regex.Replace(input, pattern, replace);
        }

        /// <summary>
        /// Brace form: {keyword} tokens are replaced, with the same unescaped-keyword and $
        /// substitution rules.
        /// </summary>
        public static string ParseCurly(string input, string keyword, string replace)
        {
            var pattern = @"\{(" + keyword + @")\}";
            return Regex.Replace(input, pattern, replace);
        }

        /// <summary>
        /// Builds the X-pull report for one user from XPullTemplate, using the DrawerPullModule
        /// user-pull model instead of a receipt range. The report number is printed blank, dates
        /// and receipt numbers come from the model, and the user's name is looked up by id. Printer
        /// failures return null as in GetDrawerPullBytes. A failed model or user lookup reaches the
        /// caller.
        /// </summary>
        public static async Task<byte[]> PrintUserPull(int userId, float fakeStartCash = 0f)
        {
            // Only the first user-pull model is used, and an empty result throws before any
            // template work starts.
            var model = (await DrawerPullModule.GetUserPull(StaticHelpers.StaticConfig, userId)).First();
            var blankTemplate = new ReceiptTemplateParser().XPullTemplate();
            var readyTemplate = new List<string>();

            foreach (var templateLine in blankTemplate)
            {
                var csv = templateLine;
                if (csv.Contains("[TOTALTAX]"))
                {
                    // The tax total is the sum of TaxTotal across the model's entries. The line
                    // then skips all later replacements.
                    readyTemplate.Add(csv.Replace("[TOTALTAX]",
                        $"{model.Entries.Sum(x => x.TaxTotal), 12:########0.00}"));
                    continue;

                }
                if (csv.Contains("[TOTALTAXPRICESTORNO]"))
                {
                    continue;
                }
                if (csv.Contains("[TOTALSTORNOPRODUCTSCOUNT]"))
                {
                    continue;
                }

                // [REPORTSNUMBER] is replaced with nothing, so the text around it closes up.
                csv = csv.Replace("[REPORTSNUMBER]", "");
                // The user is fetched for every template line that reaches this step. A null
                // result throws on Name, and nothing in the loop catches it.
                csv = csv.Replace("[USERNAME]", (await UsersModule.GetUserById(userId)).Name);
                csv = csv.Replace("[DEVICEID]", "PC");
                // In this model StartDate and EndDate are already strings and are inserted
                // unchanged.
                csv = csv.Replace("[STARTDATE]", model.StartDate);
                csv = csv.Replace("[ENDDATE]", model.EndDate);

                var currencyName = await SettingsParameterModule.GetSettingsParameterByName("CURRENCY_NAME");

                csv = csv.Replace("[CURRENCYSNAME]", currencyName.Value);
                csv = csv.Replace("[TOTALPRICECASHPAYMENT]", $"{model.CashSum, 12:########0.00}");
                csv = csv.Replace("[TOTALTAXCASHPAYMENT]", $"{model.TaxSum, 12:########0.00}");
                csv = csv.Replace("[TOTALPRICEECPAYMENT]", $"{model.ElectronicCashSum, 12:########0.00}");
                csv = csv.Replace("[TOTALTAXECPAYMENT]", $"{model.EcTax, 12:########0.00}");
                csv = csv.Replace("[TOTALPRICESTORNO]", $"{model.CanceledSum, 12:########0.00}");
                csv = csv.Replace("[TOTALINVOICESCOUNT]", $"{model.ReceiptsCount, 12:###########0}");
                csv = csv.Replace("[TOTALSOLDPRODUCTSCOUNT]", $"{model.ProductsCount, 12:###########0}");
                csv = csv.Replace("[TOTALINPUTMONEYCOUNT]", $"{model.OutputCount, 12:###########0}");
                csv = csv.Replace("[TOTALINPUTMONEY]", $"{model.OutputSum, 12:########0.00}");
                csv = csv.Replace("[TOTALOUTPUTMONEYCOUNT]", $"{model.InputCount, 12:###########0}");
                csv = csv.Replace("[TOTALOUTPUTMONEY]", $"{model.InputSum, 12:########0.00}");
                csv = csv.Replace("[STARTCASHINCASHBOX]", $"{fakeStartCash, 12:########0.00}");
                csv = csv.Replace("[CASHINCASHBOX]", $"{model.CashInDrawer, 12:########0.00}");
                // Receipt numbers come from the model, so no parsing or swapping happens here.
                csv = csv.Replace("[STARTBONNUMBER]", model.StartReceiptNumber.ToString());
                csv = csv.Replace("[ENDBONNUMBER]", model.EndReceiptNumber.ToString());

                csv = csv.Replace("[LINE]", "_________________________________________");
                csv = csv.Replace("[TAB]", "    ");
                csv = csv.Replace("[DOUBLELINE]", "=======================================");

                if (csv.Contains("[TOTALPRICE]"))
                {

                    readyTemplate.Add(csv.Replace("[TOTALPRICE]",
                        $"{model.SumTaxed, 12:########0.00}"));
                }
                else if (csv.Contains("[HEADER]"))
                {

                    // A missing header file again leaves only the marker line and skips the
                    // trailing break.
                    try
                    {
                        readyTemplate.Add(csv.Replace("[HEADER]", ""));
                        using (var sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Bon_header.tpl"))
                        {
                            try
                            {
                                string line;
                                while ((line = sr.ReadLine()) != null)
                                    readyTemplate.Add(line);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        readyTemplate.Add("<br>");
                        continue;
                    }
                    catch (Exception e)
                    {
                    }

                }
                else if (csv.Contains("[TOTALPRICEWITHOUTTAX]"))
                {

                    readyTemplate.Add(csv.Replace("[TOTALPRICEWITHOUTTAX]",
                        $"{model.SumWithoutTax, 12:########0.00}"));
                }
                else if (csv.Contains("[TOTALSUMMSPROTAX]"))
                {
                    // The per-rate and per-category expansions use the same layout as in the
                    // drawer pull.
                    readyTemplate.AddRange(model.Entries.Select(row => row.TaxValue + "%    " + $"{row.WithTaxSum, 12:########0.00}" + "<br>"));
                }
                else if (csv.Contains("[ABSOLUTEVALUESPROTAX]"))
                {
                    readyTemplate.AddRange(model.Entries.Select(row => row.TaxValue + "%    " + $"{row.TaxTotal, 12:########0.00}" + "<br>"));
                }
                else if (csv.Contains("[TOTALCATEGORIESSTATISTIC]"))
                {
                    readyTemplate.AddRange(model.CategoryEntries.Select(row => row.CategoryName + $"{row.CategorySum, 12:########0.00}" + "<br>"));
                }
                else
                {
                    readyTemplate.Add(csv);
                }
            }


            // Same printer selection and null-on-failure rule as the other report methods.
            try
            {
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();
                    return GetRawPrint(readyTemplate, printer);
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
                return GetRawPrint(readyTemplate, printerDriver);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Renders one kitchen slip per order with ParseKitchenReceipt and concatenates them. Each
        /// slip carries its own init commands, trailing line feeds and cut from GetRawPrint. The
        /// command bytes come from a newly constructed PrinterDriver, so the configured printer's
        /// settings play no part. An empty list returns an empty array.
        /// </summary>
        public static async Task<byte[]> SendKitchenDisplayDone(List<OrderItem> orders, string printHandle)
        {

            var parser = new ReceiptTemplateParser();
            var driver = new PrinterDriver();

            var bytes=new List<byte>();
            foreach (var order in orders)
            {
                var template = await parser.ParseKitchenReceipt(order);
                bytes.AddRange(GetRawPrint(template,driver));
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// SoldProduct form of the method above: one slip per item from the same default driver,
        /// using the other ParseKitchenReceipt overload.
        /// </summary>
        public static async Task<byte[]> SendKitchenDisplayDone(List<SoldProduct> orders, string printHandle)
        {

            var parser = new ReceiptTemplateParser();
            var driver = new PrinterDriver();

            var bytes = new List<byte>();
            foreach (var order in orders)
            {
                var template = await parser.ParseKitchenReceipt(order);
                bytes.AddRange(GetRawPrint(template, driver));
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Packs the orders and builds one balance receipt. It uses the first packed item's table
        /// name and passes TERMINAL as the user, then sends the bytes over TCP to ipAddress and
        /// port. A null or empty list packs to an empty list, packedList[0] then throws, and
        /// SendToTcp is never reached.
        /// </summary>
        public static void PrintNetworkBalanceReceipt(string ipAddress,int port, List<CompositeOrderItem> orders)
        {
            // orders is a List<CompositeOrderItem>, so the CompositeOrderItem overload of
            // PackOrderItems runs. That overload also removes merged duplicates from orders
            // itself.
            var packedList = PackOrderItems(orders);
            var parser = new ReceiptTemplateParser();
            var driver = new PrinterDriver();

            SendToTcp(GetRawPrint(parser.BalanceReceiptTemplate(string.Empty, packedList[0].TableName, string.Empty, "TERMINAL", packedList), driver),ipAddress,port);
        }

        /// <summary>
        /// Opens a TCP connection, sends the whole buffer through its socket and closes it. Any
        /// connect or send error is written to the console and not rethrown, so callers get no sign
        /// of failure.
        /// </summary>
        private static void SendToTcp(byte[] message,string ipAddress, int port)
        {
            try
            {

                // The TcpClient constructor resolves the host and connects synchronously before
                // any byte is sent. Failure to connect goes to the catch below.
                var client = new TcpClient(ipAddress, port).Client;

                var bytes = 0;

                do
                {
                    // Send may accept fewer bytes than requested, so each call resumes at the
                    // running offset. For 1000 bytes, a first call that takes 600 is followed by a
                    // call for the remaining 400 starting at offset 600.
                    bytes += client.Send(message, bytes, message.Length - bytes, SocketFlags.None);
                } while (bytes < message.Length);

                client.Close();
                client.Dispose();
            }
            catch (Exception e)
            {

                Console.WriteLine("Error!\n" + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Packs the orders and renders TerminalOrderReceiptTemplate with a blank first argument
        /// and the given table, level and user. A default PrinterDriver supplies the command bytes.
        /// A null list packs to an empty list, and any exception yields null. The body contains no
        /// await, so it completes synchronously.
        /// </summary>
        public static async Task<byte[]> SendTerminalOrderReceipt(string receiptId, string table, string level, 
            string user, List<CompositeOrderItem> orders = null, bool runReceipt = false)
        {
            var parser = new ReceiptTemplateParser();
            try
            {
                var packedList = PackOrderItems(orders);
                return GetRawPrint(parser.TerminalOrderReceiptTemplate("", table, level, user, packedList), new PrinterDriver());
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Routes order items to printers and returns one (WinHandle, bytes) pair per printed
        /// block. Each printer name starts with an empty list. Items join the list of every printer
        /// assigned to their category in categoryPrinters, and items with a negative category id
        /// also go to the printer with that id without its sign. Each printer then gets either one
        /// slip per packed item or one combined balance receipt. A failed lookup of any printer by
        /// name makes the whole method return null.
        /// </summary>
        public static async Task<List<KeyValuePair<string, byte[]>>> SendBalanceReceipt(string table, string level, 
            string user, List<PrintersInCategory> categoryPrinters, List<OrderItem> orders = null, bool runReceipt = false)
        {
            var parser = new ReceiptTemplateParser();
            var accumulator = new List<KeyValuePair<string, byte[]>>();
            var printersAndOrders = new Dictionary<string, List<OrderItem>>();


            // Because every known name is seeded up front, the later lookups by name fail only for
            // printers in categoryPrinters whose names are not in this list. Those failures are
            // swallowed below.
            var printersToParse = (await PrinterDriversModule.GetAllPrinterDriverNamesArray()).ToList();
            foreach (var s in printersToParse)
            {
                printersAndOrders.Add(s, new List<OrderItem>());
            }

            // DistinctBy takes one item per category, so each category is routed once. The inner
            // AddRange then adds all items of that category, not just the one picked. With items
            // in categories 5, 5 and 7, both category-5 items go to every printer assigned to 5. A
            // null orders list makes this loop empty.
            foreach (var order in (orders ?? new List<OrderItem>()).DistinctBy(p => p.CategoryId)) 
            {


                var  printersForCategory=
                    categoryPrinters.ToList()
                        .Where(relation => relation.CategoryId == order.CategoryId);

                foreach (var printer in printersForCategory)
                {
                    if (printer.CategoryId.Equals(order.CategoryId))
                    {
                        try
                        {
                            // An assigned printer whose name is not a dictionary key throws
                            // KeyNotFoundException. The catch swallows it, so that printer gets
                            // nothing for this category.
                            if (orders != null)
                                printersAndOrders[printer.AssignedPrinterDriver.Name].AddRange(orders
                                    .Where(p => p.CategoryId == order.CategoryId));
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
            if (orders != null)
            {
                // A negative category id gives a printer id directly: -3 becomes the text -3, the
                // minus is stripped, and driver 3 gets the item. The item may already be in that
                // list through category routing, and Distinct then drops repeated entries
                // according to OrderItem equality. A null driver throws on Name, and this loop has
                // no catch.
                foreach (var order in orders.Where(x => x.CategoryId < 0))
                {
                    var driver = await PrinterDriversModule.GetPrinterDriverById(int.Parse(
                        order.CategoryId.ToString().Replace("-", "")));
                    printersAndOrders[driver.Name].Add(order);
                    printersAndOrders[driver.Name] = printersAndOrders[driver.Name].Distinct().ToList();
                }
            }
            // The single | evaluates both operands. Either PrintSaldoSingleProducts or runReceipt
            // selects one slip per packed item; otherwise each printer gets one combined balance
            // receipt.
            if (StaticHelpers.StaticConfig.PrintSaldoSingleProducts | runReceipt)
            {
                foreach (var printerOrders in printersAndOrders)
                {
                    PrinterDriver printerDriver;
                    try
                    {
                        // A lookup that throws discards everything gathered so far, and the caller
                        // gets null instead of a partial list.
                        printerDriver = await PrinterDriversModule.GetPrinterDriverByName(printerOrders.Key);
                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                    if (printerOrders.Value.Count != 0)
                    {
                        // Packing merges identical plain items. Because the list passed in is the
                        // dictionary's own, merged entries are also removed from it.
                        var packedList = PackOrderItems(printerOrders.Value);

                        foreach (var pack in packedList)
                        {
                            // Each packed item is printed as its own slip, with GetRawPrint's
                            // trailing feeds and cut, and becomes its own pair in the result. One
                            // printer can therefore appear many times.
                            var template = await parser.ParseBalanceListItemsAsync(pack, runReceipt);

                            var byteTransfer=new List<byte>(GetRawPrint(template, printerDriver));

                            // A bitmap file named from the item's ProductId is appended after the
                            // slip's cut when the file exists. A read failure leaves the slip
                            // without the picture.
                            var imageName = "KitchenImage" + pack.ProductId + ".bmp";
                            var filePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                                           Path.DirectorySeparatorChar + "FenviZaImages" +
                                           Path.DirectorySeparatorChar + imageName;

                            if (File.Exists(filePath))
                            {
                                try
                                {
                                    var picture = PicturePrint.GetBytesFromFile(filePath);
                                    byteTransfer.AddRange(picture);
                                }
                                catch (Exception)
                                {
                                    
                                }
                            }
                            // Pairs are keyed by the driver's WinHandle, not by its name.
                            accumulator.Add(new KeyValuePair<string, byte[]>(printerDriver.WinHandle, byteTransfer.ToArray()));
                        }
                    }
                }
            }
            else
            {
                foreach (var printerOrders in printersAndOrders)
                {
                    PrinterDriver printerDriver;
                    try
                    {
                        printerDriver = await PrinterDriversModule.GetPrinterDriverByName(printerOrders.Key);
                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                    if (printerOrders.Value.Count != 0)
                    {
                        try
                        {
                            // When UseCondenceSaldoProductsFunction is on, items are packed first,
                            // so repeated plain items print as one line with a summed count.
                            // Otherwise the list prints as routed. An exception while building
                            // either receipt returns null for the whole call.
                            if (StaticHelpers.StaticConfig.UseCondenceSaldoProductsFunction)
                            {
                                var packedList = PackOrderItems(printerOrders.Value);
                                var template = parser.BalanceReceiptTemplate(printerOrders.Key, table, level, user, packedList, false);
                                var byteTransfer=new List<byte>(GetRawPrint(template, printerDriver));
                                accumulator.Add(new KeyValuePair<string, byte[]>(printerDriver.WinHandle, byteTransfer.ToArray()));
                                continue;
                            }
                            var template2 = parser.BalanceReceiptTemplate(printerOrders.Key, table, level, user, printerOrders.Value, false);
                            accumulator.Add(new KeyValuePair<string, byte[]>(printerDriver.WinHandle, GetRawPrint(template2, printerDriver)));
                        }
                        catch (Exception e)
                        {
                            return null;
                        }
                    }
                }
            }
            return accumulator;
        }

        /// <summary>
        /// CompositeOrderItem form of the routing above, with three differences. Items routed by
        /// negative category id are not deduplicated. Single-item mode prints each routed item
        /// without packing and without a product bitmap. In that mode, all slips for one printer
        /// are merged into a single pair instead of one pair per item.
        /// </summary>
        public static async Task<List<KeyValuePair<string, byte[]>>> SendBalanceReceipt(string table, string level,
            string user, List<PrintersInCategory> categoryPrinters, List<CompositeOrderItem> orders = null, bool runReceipt = false)
        {
            var parser = new ReceiptTemplateParser();
            var accumulator = new List<KeyValuePair<string, byte[]>>();
            // The map holds OrderItem lists and CompositeOrderItem entries are added to them
            // directly. The condensed branch below therefore calls the OrderItem overload of
            // PackOrderItems.
            var printersAndOrders = new Dictionary<string, List<OrderItem>>();


            var printersToParse = (await PrinterDriversModule.GetAllPrinterDriverNamesArray()).ToList();
            foreach (var s in printersToParse)
            {
                printersAndOrders.Add(s, new List<OrderItem>());
            }

            // Routing by distinct category works as in the OrderItem overload, and a null orders
            // list gives an empty loop.
            foreach (var order in (orders ?? new List<CompositeOrderItem>()).DistinctBy(p => p.CategoryId))
            {
                var printersForCategory =
                    categoryPrinters.Where(relation => relation.CategoryId == order.CategoryId).ToList();

                foreach (var printer in printersForCategory)
                {
                    if (printer.CategoryId.Equals(order.CategoryId))
                    {
                        try
                        {
                            if (orders != null)
                                printersAndOrders[printer.AssignedPrinterDriver.Name].AddRange(orders
                                    .Where(p => p.CategoryId == order.CategoryId));
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }
            if (orders != null)
            {
                // A negative category id selects a printer by the id without its sign. Here the
                // item is added even if category routing already placed it in the same list, and
                // no duplicate removal follows.
                foreach (var order in orders.Where(x => x.CategoryId < 0))
                {
                    var driver = await PrinterDriversModule.GetPrinterDriverById(int.Parse(
                        order.CategoryId.ToString().Replace("-", "")));
                    printersAndOrders[driver.Name].Add(order);
                }
            }
            if (StaticHelpers.StaticConfig.PrintSaldoSingleProducts | runReceipt)
            {
                foreach (var printerOrders in printersAndOrders)
                {
                    PrinterDriver printerDriver;
                    try
                    {
                        printerDriver = await PrinterDriversModule.GetPrinterDriverByName(printerOrders.Key);
                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                    // Printers with no items are skipped before any bytes are built.
                    if (printerOrders.Value.Count == 0)
                        continue;

                    foreach (var orderItem in printerOrders.Value)
                    {
                        // If a pair for this driver's handle already exists, the new slip's bytes
                        // are appended to it and the pair is rewritten in place. Keys are matched
                        // with Contains, so any key that contains the handle as a substring counts
                        // as a match. Every matching pair is overwritten with the combined bytes.
                        if (accumulator.Any(x => x.Key.Contains(printerDriver.WinHandle)))
                        {
                            var template = await parser.ParseBalanceListItemsAsync(orderItem, runReceipt);
                            var byteTransfer = new List<byte>(accumulator.First(x => x.Key.Contains(printerDriver.WinHandle)).Value);
                            byteTransfer.AddRange(GetRawPrint(template, printerDriver));
                            for (var i = 0; i < accumulator.Count; i++)
                            {
                                if (accumulator[i].Key.Contains(printerDriver.WinHandle))
                                    accumulator[i] = new KeyValuePair<string, byte[]>(printerDriver.WinHandle, byteTransfer.ToArray());
                            }
                            continue;
                        }
                        // The first slip for a handle starts a new pair.
                        var template2 = await parser.ParseBalanceListItemsAsync(orderItem, runReceipt);
                        accumulator.Add(new KeyValuePair<string, byte[]>(printerDriver.WinHandle, GetRawPrint(template2, printerDriver)));
                    }
                }
            }
            else
            {
                foreach (var printerOrders in printersAndOrders)
                {
                    PrinterDriver printerDriver;
                    try
                    {
                        printerDriver = await PrinterDriversModule.GetPrinterDriverByName(printerOrders.Key);
                    }
                    catch (Exception e)
                    {
                        return null;
                    }

                    if (printerOrders.Value.Count != 0)
                    {
                        try
                        {
                            // Condensed and plain receipts are built as in the OrderItem overload.
                            // An exception here returns null for the entire call.
                            if (StaticHelpers.StaticConfig.UseCondenceSaldoProductsFunction)
                            {
                                var packedList = PackOrderItems(printerOrders.Value);
                                var template = parser.BalanceReceiptTemplate(printerOrders.Key, table, level, user, packedList, false);
                                accumulator.Add(new KeyValuePair<string, byte[]>(printerDriver.WinHandle, GetRawPrint(template, printerDriver)));
                                continue;
                            }
                            var template2 = parser.BalanceReceiptTemplate(printerOrders.Key, table, level, user, printerOrders.Value, false);
                            accumulator.Add(new KeyValuePair<string, byte[]>(printerDriver.WinHandle, GetRawPrint(template2, printerDriver)));
                        }
                        catch (Exception e)
                        {
                            return null;
                        }
                    }
                }
            }
            return accumulator;
        }

        /// <summary>
        /// Renders each composite order as its own balance-list slip with runReceipt set and
        /// concatenates the results. It uses the configured default printer's commands. There is no
        /// fallback for id 0: the id goes to GetPrinterDriverById as is, and a null driver makes
        /// GetRawPrint throw on the first order.
        /// </summary>
        public static async Task<List<byte>> CreateOrderSnippets(List<CompositeOrderItem> orders)
        {
            var parser = new ReceiptTemplateParser();
            var parsed=new List<byte>();
            var driver = await PrinterDriversModule.GetPrinterDriverById(StaticHelpers.StaticConfig.DefaultPrinterId);
            foreach (var packs in orders)
            {
                var template = await parser.ParseBalanceListItemsAsync(packs, true);
                parsed.AddRange(GetRawPrint(template, driver));
            }

            return parsed;
        }

        /// <summary>
        /// Merges duplicate plain items into one with the summed ProductCount and returns new
        /// OrderItem copies. It also changes the list passed in: each merged duplicate is removed,
        /// while the items left there keep their original counts. Two items merge only when neither
        /// has additions or a non-blank comment, they share ProductId, supplement name and price,
        /// and the first is not in category -125. Null input returns an empty list.
        /// </summary>
        private static List<OrderItem> PackOrderItems(IList<OrderItem> compositeOrderItemsList)
        {
            var itemsPacked = new List<OrderItem>();

            if (compositeOrderItemsList == null)
                return itemsPacked;

            // Example with Cola 1, Cola 2, Water 1 and Cola 1, all plain and at one price. At i 0,
            // Cola 2 merges (count 3) and is removed. The index steps back so the shifted Water is
            // tested next, and then the last Cola merges (count 4). The result is Cola 4 and Water
            // 1, and the input list is left as Cola 1 and Water 1.
            for (var i = 0; i < compositeOrderItemsList.Count; i++)
            {
                var p = new OrderItem
                {
                    CategoryId = compositeOrderItemsList[i].CategoryId,
                    CategoryMode = compositeOrderItemsList[i].CategoryMode,
                    Comment = compositeOrderItemsList[i].Comment,
                    CourseNumber = compositeOrderItemsList[i].CourseNumber,
                    Id = compositeOrderItemsList[i].Id,
                    IsHappyHour = compositeOrderItemsList[i].IsHappyHour,
                    IsSaldo = compositeOrderItemsList[i].IsSaldo,
                    MaxProductDiscount = compositeOrderItemsList[i].MaxProductDiscount,
                    OrderIdName = compositeOrderItemsList[i].OrderIdName,
                    PlaceNumber = compositeOrderItemsList[i].PlaceNumber,
                    Plu = compositeOrderItemsList[i].Plu,
                    ProductAdditionsList = compositeOrderItemsList[i].ProductAdditionsList,
                    ProductCount = compositeOrderItemsList[i].ProductCount,
                    ProductDiscount = compositeOrderItemsList[i].ProductDiscount,
                    ProductId = compositeOrderItemsList[i].ProductId,
                    ProductName = compositeOrderItemsList[i].ProductName,
                    ProductPrice = compositeOrderItemsList[i].ProductPrice,
                    ProductSupplementName = compositeOrderItemsList[i].ProductSupplementName,
                    ProductTax = compositeOrderItemsList[i].ProductTax
                };

                // q exists only for the comparison. A merge changes p and the input list, never
                // the item at position j.
                for (var j = i + 1; j < compositeOrderItemsList.Count; j++)
                {
                    var q = new OrderItem
                    {
                        CategoryId = compositeOrderItemsList[j].CategoryId,
                        CategoryMode = compositeOrderItemsList[j].CategoryMode,
                        Comment = compositeOrderItemsList[j].Comment,
                        CourseNumber = compositeOrderItemsList[j].CourseNumber,
                        Id = compositeOrderItemsList[j].Id,
                        IsHappyHour = compositeOrderItemsList[j].IsHappyHour,
                        IsSaldo = compositeOrderItemsList[j].IsSaldo,
                        MaxProductDiscount = compositeOrderItemsList[j].MaxProductDiscount,
                        OrderIdName = compositeOrderItemsList[j].OrderIdName,
                        PlaceNumber = compositeOrderItemsList[j].PlaceNumber,
                        Plu = compositeOrderItemsList[j].Plu,
                        ProductAdditionsList = compositeOrderItemsList[j].ProductAdditionsList,
                        ProductCount = compositeOrderItemsList[j].ProductCount,
                        ProductDiscount = compositeOrderItemsList[j].ProductDiscount,
                        ProductId = compositeOrderItemsList[j].ProductId,
                        ProductName = compositeOrderItemsList[j].ProductName,
                        ProductPrice = compositeOrderItemsList[j].ProductPrice,
                        ProductSupplementName = compositeOrderItemsList[j].ProductSupplementName,
                        ProductTax = compositeOrderItemsList[j].ProductTax
                    };
                    // Supplement names are compared with Equals on p's value, and
                    // ProductAdditionsList.Count is read on both copies, so a null in either place
                    // throws. Only p's category is tested against -125, but q must share its
                    // ProductId to merge.
                    if (p.ProductAdditionsList.Count == 0 &&
                        q.ProductAdditionsList.Count == 0 &&
                        p.ProductId == q.ProductId &&
                        p.ProductSupplementName.Equals(q.ProductSupplementName) && 
                        p.ProductPrice == q.ProductPrice &&
                        p.CategoryId != -125 && 
                        string.IsNullOrWhiteSpace(p.Comment) &&
                        string.IsNullOrWhiteSpace(q.Comment))
                    {
                        var count = p.ProductCount + q.ProductCount;
                        p.ProductCount = count;
                        // Removing at j and stepping j back keeps the loop on the element that
                        // slid into position j. Without the decrement, the item right after each
                        // removed one would never be compared.
                        compositeOrderItemsList.RemoveAt(j);
                        j--;
                    }
                }
                itemsPacked.Add(p);
            }
            return itemsPacked;
        }

        /// <summary>
        /// Packs CompositeOrderItem lists under different rules. Items merge when they share Id,
        /// additions count, supplement name, price and ProductAdditionsString, and the first is not
        /// in category -125; comments are not checked. Like the OrderItem version, it returns
        /// copies with summed counts and removes merged items from the list passed in.
        /// </summary>
        private static List<CompositeOrderItem> PackOrderItems(List<CompositeOrderItem> compositeOrderItemsList)
        {
            var itemsPacked = new List<CompositeOrderItem>();

            if (compositeOrderItemsList == null)
                return itemsPacked;

            for (var i = 0; i < compositeOrderItemsList.Count; i++)
            {
                var p = new CompositeOrderItem
                {
                    CategoryId = compositeOrderItemsList[i].CategoryId,
                    CategoryMode = compositeOrderItemsList[i].CategoryMode,
                    Comment = compositeOrderItemsList[i].Comment,
                    CourseNumber = compositeOrderItemsList[i].CourseNumber,
                    Id = compositeOrderItemsList[i].Id,
                    IsHappyHour = compositeOrderItemsList[i].IsHappyHour,
                    IsSaldo = compositeOrderItemsList[i].IsSaldo,
                    MaxProductDiscount = compositeOrderItemsList[i].MaxProductDiscount,
                    OrderIdName = compositeOrderItemsList[i].OrderIdName,
                    PlaceNumber = compositeOrderItemsList[i].PlaceNumber,
                    Plu = compositeOrderItemsList[i].Plu,
                    ProductAdditionsList = compositeOrderItemsList[i].ProductAdditionsList,
                    ProductCount = compositeOrderItemsList[i].ProductCount,
                    ProductDiscount = compositeOrderItemsList[i].ProductDiscount,
                    ProductId = compositeOrderItemsList[i].ProductId,
                    ProductName = compositeOrderItemsList[i].ProductName,
                    ProductPrice = compositeOrderItemsList[i].ProductPrice,
                    ProductSupplementName = compositeOrderItemsList[i].ProductSupplementName,
                    ProductTax = compositeOrderItemsList[i].ProductTax
                };

                for (var j = i + 1; j < compositeOrderItemsList.Count; j++)
                {
                    var q = new CompositeOrderItem
                    {
                        CategoryId = compositeOrderItemsList[j].CategoryId,
                        CategoryMode = compositeOrderItemsList[j].CategoryMode,
                        Comment = compositeOrderItemsList[j].Comment,
                        CourseNumber = compositeOrderItemsList[j].CourseNumber,
                        Id = compositeOrderItemsList[j].Id,
                        IsHappyHour = compositeOrderItemsList[j].IsHappyHour,
                        IsSaldo = compositeOrderItemsList[j].IsSaldo,
                        MaxProductDiscount = compositeOrderItemsList[j].MaxProductDiscount,
                        OrderIdName = compositeOrderItemsList[j].OrderIdName,
                        PlaceNumber = compositeOrderItemsList[j].PlaceNumber,
                        Plu = compositeOrderItemsList[j].Plu,
                        ProductAdditionsList = compositeOrderItemsList[j].ProductAdditionsList,
                        ProductCount = compositeOrderItemsList[j].ProductCount,
                        ProductDiscount = compositeOrderItemsList[j].ProductDiscount,
                        ProductId = compositeOrderItemsList[j].ProductId,
                        ProductName = compositeOrderItemsList[j].ProductName,
                        ProductPrice = compositeOrderItemsList[j].ProductPrice,
                        ProductSupplementName = compositeOrderItemsList[j].ProductSupplementName,
                        ProductTax = compositeOrderItemsList[j].ProductTax
                    };
                    // The match uses Id rather than ProductId, so only entries with equal Id
                    // combine; with equal Ids, counts 2 and 3 give one entry of 5. Both
                    // ProductAdditionsString values are read from the fresh copies p and q.
                    if (p.Id == q.Id &&
                        p.ProductAdditionsList.Count == q.ProductAdditionsList.Count &&
                        p.ProductSupplementName.Equals(q.ProductSupplementName) &&
                        p.ProductPrice == q.ProductPrice && 
                        p.CategoryId != -125 &&
                        p.ProductAdditionsString.Equals(q.ProductAdditionsString))
                    {
                        var count = p.ProductCount + q.ProductCount;
                        p.ProductCount = count;
                        compositeOrderItemsList.RemoveAt(j);
                        j--;
                    }
                }
                itemsPacked.Add(p);
            }
            return itemsPacked;
        }



        /// <summary>
        /// Reads the printer test page template from the same Templates folder as the header file
        /// and expands [LINE], [TAB] and [DOUBLELINE] on each line. It renders the result with a
        /// default PrinterDriver. A missing file throws to the caller, because nothing is caught
        /// here.
        /// </summary>
        public static byte[] GetRawTestTemplate()
        {
            var csv = new List<string>();
            using (var sr = new StreamReader(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseSettings" + Path.DirectorySeparatorChar + "Templates" + Path.DirectorySeparatorChar + "Printer_test_site.tpl"))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                    csv.Add(line.Replace("[LINE]", "_________________________________________").Replace("[TAB]", "    ")
                        .Replace("[DOUBLELINE]", "=========================================="));
            }
            return GetRawPrint(csv, new PrinterDriver());
        }

        /// <summary>
        /// Main renderer. It writes the driver's init command twice, then turns each SplitSpecial
        /// segment of every line into a command or into PC437 text via CommandParser. It ends with
        /// three line feeds and the cut command. A segment can pass several tests, and each passing
        /// test emits its bytes; text is printed only when none matched. Several callers strip
        /// bytes from the end of this result and keep writing, so the tail layout matters to them.
        /// </summary>
        public static byte[] GetRawPrint(IEnumerable<string> template, PrinterDriver driver)
        {
            var byteWise = new List<byte>();

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            foreach (var line in template)
            {
                var text = line;
                // Command names arrive as separate segments because SplitSpecial keeps the
                // captured marker text: [({ALIGN_RIGHT})]Total becomes an empty piece, ALIGN_RIGHT
                // and Total. The alignment tests use Equals, so the segment must be exactly the
                // name.
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    // A segment that contains FONT and no space is sent as a print-mode command
                    // with the byte from SetPrintFont, which returns 0 for names it does not list.
                    // The space test keeps a text segment such as a sentence mentioning FONT from
                    // being read as a command.
                    if (inv.Contains("FONT") && !inv.Contains(" "))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    // One extra byte follows the NV image command, added only when the segment
                    // also contains NORMAL.
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    // PRINT_NVN_IMAGE carries six decimal byte values after the command start. The
                    // segment is split on underscores and parts 3 to 8 are parsed, so
                    // PRINT_NVN_IMAGE_1_2_3_4_5_6 appends bytes 1 through 6. Too few parts throw
                    // IndexOutOfRangeException, and a value above 255 throws OverflowException,
                    // which ends the whole render. This name does not contain PRINT_NV_IMAGE, so
                    // the two tests never both fire.
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    // The fourth underscore part names the bitmap file, so PRINT_KITCHEN_IMAGE_42
                    // looks for KitchenImage42.bmp in an images folder under Documents. A missing
                    // or unreadable file is skipped silently. The marker still counts as a
                    // command, so its text is never printed.
                    if (inv.Contains("PRINT_KITCHEN_IMAGE"))
                    {
                        var invParse = inv.Split('_');
                        var imageName = "KitchenImage" + invParse[3] + ".bmp";
                        var filePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                                       Path.DirectorySeparatorChar + "FenviZaImages" +
                                       Path.DirectorySeparatorChar + imageName;

                        if (File.Exists(filePath))
                        {
                            try
                            {
                                var picture = PicturePrint.GetBytesFromFile(filePath);
                                byteWise.AddRange(picture);
                            }
                            catch (Exception)
                            {

                            }
                        }
                        containsSomething = true;
                    }
                    // Segments holding <br> are split again at each tag: br elements become line
                    // feeds and the text between them is printed, so Total<br>Tax gives Total, a
                    // line feed, then Tax. Whitespace-only pieces are dropped, so spaces between
                    // two tags print nothing.
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    // Text is printed only when no test matched and the segment is not blank. The
                    // empty piece SplitSpecial yields before a marker at the start of a line emits
                    // nothing. No line feed is added per template line; breaks come only from
                    // <br>.
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }

            // Three line feeds and then the cut close every slip. Callers that remove five bytes
            // starting six from the end are cutting into this tail.
            for (var i = 0; i < 3; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            return byteWise.ToArray();
        }


        /// <summary>
        /// Prints an allowance receipt followed by the TseTemplate lines. The receipt can be
        /// preceded by image bytes and followed by a training note and a centered bitmap.
        /// GetRawPrint renders the slip and the TseTemplate lines separately, and the slip's tail
        /// is trimmed before the second part is appended. Any exception inside the try, including
        /// RemoveRange on a buffer shorter than six bytes, gives null. The template call before the
        /// try reaches the caller.
        /// </summary>
        public static async Task<byte[]> SendAllowanceReceipt(Receipt receipt, string table, string user, byte[] bitmap = null,
            bool isTraining = false, Customer activeCustomer = null, byte[] image = null)
        {
            var parser = new ReceiptTemplateParser();
            var template = await parser.AllowanceReceiptTemplate(receipt, table, user, activeCustomer);
            try
            {
                // A DefaultPrinterId of 0 selects the first driver from the full list, and First
                // throws on an empty list. Any other id is looked up in the branch below.
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();

                    var byteWise = new List<byte>();

                    if (image != null)
                        byteWise.AddRange(image);

                    byteWise.AddRange(GetRawPrint(template, printer).ToList());

                    // RemoveRange(Count - 6, 5) deletes five bytes and keeps the very last one. On
                    // a 100-byte result it removes indexes 94 to 98, and index 99 stays. Which
                    // commands this touches depends on the lengths of the driver's LineFeedCommand
                    // and CutPaperCommand.
                    byteWise.RemoveRange(byteWise.Count - 6, 5);

                    var templ = parser.TseTemplate(receipt);
                    byteWise.AddRange(GetRawPrint(templ, printer));

                    byteWise.AddRange(printer.LineFeedCommand);

                    // Without a bitmap, the result ends with the untrimmed tail of the TseTemplate
                    // slip, including its cut, plus one extra line feed.
                    if (bitmap == null)
                        return byteWise.ToArray();
                    // With a bitmap, the training note and its line feed come first when
                    // requested. The tail is then trimmed again, and center alignment, the bitmap
                    // and a final cut follow.
                    if (isTraining)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437("TRAINING MODE"));
                        byteWise.AddRange(printer.LineFeedCommand);
                    }
                    // This second trim counts from the current end, which in training mode
                    // includes the note and its line feed.
                    byteWise.RemoveRange(byteWise.Count - 6, 5);
                    byteWise.AddRange(printer.SetTextAlignCommand);
                    byteWise.Add(printer.AlignCenter);
                    byteWise.AddRange(bitmap);
                    byteWise.AddRange(printer.CutPaperCommand);
                    return byteWise.ToArray();
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);

                var tmp = GetRawPrint(template, printerDriver).ToList();

                // Path for a configured printer: the same trims, TseTemplate slip, training note
                // and bitmap as the first branch, starting from the rendered allowance slip.
                tmp.RemoveRange(tmp.Count - 6, 5);

                var templat = parser.TseTemplate(receipt);
                tmp.AddRange(GetRawPrint(templat, printerDriver));

                tmp.AddRange(printerDriver.LineFeedCommand);

                if (bitmap == null)
                    return tmp.ToArray();
                if (isTraining)
                {
                    tmp.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437("TRAINING MODE"));
                    tmp.AddRange(printerDriver.LineFeedCommand);
                }
                tmp.RemoveRange(tmp.Count - 6, 5);
                tmp.AddRange(printerDriver.SetTextAlignCommand);
                tmp.Add(printerDriver.AlignCenter);
                tmp.AddRange(bitmap);
                tmp.AddRange(printerDriver.CutPaperCommand);
                return tmp.ToArray();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Overload that takes table and user from the receipt's LevelDetailText and PersonnelName
        /// and has no training option. picturePrint takes the place of image. Otherwise the steps
        /// match the first overload.
        /// </summary>
        public static async Task<byte[]> SendAllowanceReceipt(Receipt receipt, byte[] bitmap = null,
            Customer customer = null, byte[] picturePrint = null)
        {
            var parser = new ReceiptTemplateParser();
            var template = await parser.AllowanceReceiptTemplate(receipt, receipt.LevelDetailText, receipt.PersonnelName, customer);
            try
            {
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();

                    var byteWise = new List<byte>();

                    if (picturePrint != null)
                        byteWise.AddRange(picturePrint);


                    byteWise.AddRange(GetRawPrint(template, printer).ToList());

                    byteWise.RemoveRange(byteWise.Count - 6, 5);

                    var templ = parser.TseTemplate(receipt);
                    byteWise.AddRange(GetRawPrint(templ, printer));

                    byteWise.AddRange(printer.LineFeedCommand);

                    if (bitmap == null)
                        return byteWise.ToArray();
                    // With a bitmap, the tail is trimmed again and the centered bitmap and a cut
                    // follow directly, with no training note.
                    byteWise.RemoveRange(byteWise.Count - 6, 5);
                    byteWise.AddRange(printer.SetTextAlignCommand);
                    byteWise.Add(printer.AlignCenter);
                    byteWise.AddRange(bitmap);
                    byteWise.AddRange(printer.CutPaperCommand);
                    return byteWise.ToArray();
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);

                var byteWise2 = new List<byte>(GetRawPrint(template, printerDriver));

                byteWise2.RemoveRange(byteWise2.Count - 6, 5);

                var templat = parser.TseTemplate(receipt);
                byteWise2.AddRange(GetRawPrint(templat, printerDriver));

                byteWise2.AddRange(printerDriver.LineFeedCommand);

                if (bitmap == null)
                    return byteWise2.ToArray();
                byteWise2.RemoveRange(byteWise2.Count - 6, 5);
                byteWise2.AddRange(printerDriver.SetTextAlignCommand);
                byteWise2.Add(printerDriver.AlignCenter);
                byteWise2.AddRange(bitmap);
                byteWise2.AddRange(printerDriver.CutPaperCommand);
                return byteWise2.ToArray();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Same sequence as the first SendAllowanceReceipt overload, built from
        /// ShipmentReceiptTemplate.
        /// </summary>
        public static async Task<byte[]> SendShipmentReceipt(Receipt receipt, string table, string user, byte[] bitmap = null,
            bool isTraining = false, Customer activeCustomer = null, byte[] image = null)
        {
            var parser = new ReceiptTemplateParser();
            var template = await parser.ShipmentReceiptTemplate(receipt, table, user, activeCustomer);
            try
            {
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();

                    var byteWise = new List<byte>();

                    if (image != null)
                        byteWise.AddRange(image);

                    byteWise.AddRange(GetRawPrint(template, printer).ToList());

                    // The same trim of five bytes, starting six from the end, joins the shipment
                    // slip to the TseTemplate slip.
                    byteWise.RemoveRange(byteWise.Count - 6, 5);

                    var templ = parser.TseTemplate(receipt);
                    byteWise.AddRange(GetRawPrint(templ, printer));

                    byteWise.AddRange(printer.LineFeedCommand);

                    if (bitmap == null)
                        return byteWise.ToArray();
                    if (isTraining)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437("TRAINING MODE"));
                        byteWise.AddRange(printer.LineFeedCommand);
                    }
                    byteWise.RemoveRange(byteWise.Count - 6, 5);
                    byteWise.AddRange(printer.SetTextAlignCommand);
                    byteWise.Add(printer.AlignCenter);
                    byteWise.AddRange(bitmap);
                    return byteWise.ToArray();
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);

                var byteWise2 = new List<byte>(GetRawPrint(template, printerDriver));

                byteWise2.RemoveRange(byteWise2.Count - 6, 5);

                var templat = parser.TseTemplate(receipt);
                byteWise2.AddRange(GetRawPrint(templat, printerDriver));

                byteWise2.AddRange(printerDriver.LineFeedCommand);

                if (bitmap == null)
                    return byteWise2.ToArray();
                if (isTraining)
                {
                    byteWise2.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437("TRAINING MODE"));
                    byteWise2.AddRange(printerDriver.LineFeedCommand);
                }
                byteWise2.RemoveRange(byteWise2.Count - 6, 5);
                byteWise2.AddRange(printerDriver.SetTextAlignCommand);
                byteWise2.Add(printerDriver.AlignCenter);
                byteWise2.AddRange(bitmap);
                return byteWise2.ToArray();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Renders DiscountCouponTemplate for the coupon name and discount text using the usual
        /// rule that 0 means the first driver. Exceptions from the template call reach the caller;
        /// later ones yield null.
        /// </summary>
        public static async Task<byte[]> SendDiscountCoupon(string couponName, string discountValue)
        {
            var parser = new ReceiptTemplateParser();
            var template = await parser.DiscountCouponTemplate(couponName, discountValue);
            try
            {
                if (Utility.StaticHelpers.StaticConfig.DefaultPrinterId == 0)
                {
                    var printer = (await PrinterDriversModule.GetAllPrinterDrivers()).First();
                    return GetRawPrint(template,printer);
                }
                var printerDriver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
                return GetRawPrint(template, printerDriver);
            }
            catch (Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Prints raw lines with no template processing. It writes init twice and a line feed, then
        /// each string as PC437 text followed by a line feed, then four more feeds, a third init
        /// and the cut. Markers such as &lt;br&gt; or [({...})] are printed literally.
        /// DefaultPrinterId goes straight to GetPrinterDriverById with no fallback for 0, and a
        /// null driver throws.
        /// </summary>
        public static async Task<byte[]> PrintText(List<string> toPrint)
        {
            var printerDriver =
                await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var byteWise = new List<byte>();
            byteWise.AddRange(printerDriver.InitPrinterCommand);
            byteWise.AddRange(printerDriver.InitPrinterCommand);
            byteWise.AddRange(printerDriver.LineFeedCommand);
            foreach (var s in toPrint)
            {
                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(s));
                byteWise.AddRange(printerDriver.LineFeedCommand);
            }
            for (var i = 0; i < 4; i++)
            {
                byteWise.AddRange(printerDriver.LineFeedCommand);
            }
            byteWise.AddRange(printerDriver.InitPrinterCommand);
            byteWise.AddRange(printerDriver.CutPaperCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Builds a two-line display frame. The first two strings are padded with spaces to
        /// lineSize, cut to it, joined without a separator, encoded in code page 850, and preceded
        /// by a single 0x0C byte. With lineSize 20, Hello gets 15 spaces and a 25-character line is
        /// cut to 20, giving 40 characters. The padding is written back into the caller's list, and
        /// a list with fewer than two entries throws.
        /// </summary>
        public static byte[] PrintToCustomerDisplay(List<string> toDisplay, string deviceHandle, int lineSize)
        {
            
            while (toDisplay[0].Length < lineSize)
                toDisplay[0] += " ";
            while (toDisplay[1].Length < lineSize)
                toDisplay[1] += " ";
            // Substring(0, lineSize) cuts long lines and cannot fail on short ones, because the
            // loops above already made each line at least lineSize long.
            var displayText = toDisplay[0].Substring(0, lineSize) + toDisplay[1].Substring(0, lineSize);
            var byteList=new List<byte>() {0x0C};
           byteList.AddRange(Encoding.GetEncoding(850).GetBytes(displayText));
           return byteList.ToArray();
        }

        /// <summary>
        /// Config-driven display frame. It returns null when CustomerDisplayHandle contains the
        /// marker text; a null handle throws. Otherwise both lines are padded and cut to
        /// CustomerDisplayCharsProLine and joined with \n\r. When UseSeconderyDisplay is set, the
        /// text goes to a file and null is returned. Otherwise the result is 0x0C followed by the
        /// code page 850 text.
        /// </summary>
        public static byte[] PrintToCustomerDisplay(List<string> toDisplay, byte[] prefix = null)
        {
            var lineSize = StaticHelpers.StaticConfig.CustomerDisplayCharsProLine;
            if (StaticHelpers.StaticConfig.CustomerDisplayHandle.Contains("NICHT VORHANDEN"))
                return null;

            while (toDisplay[0].Length < lineSize)
                toDisplay[0] += " ";
            while (toDisplay[1].Length < lineSize)
                toDisplay[1] += " ";
            var displayText="";
            // The prefix bytes are decoded with Encoding.Default and placed after a leading space,
            // then re-encoded with code page 850 below. Bytes that do not survive that round trip
            // come out changed.
            if (prefix != null)
                displayText = " "+Encoding.Default.GetString(prefix) + toDisplay[0].Substring(0, lineSize) + "\n\r" + toDisplay[1].Substring(0, lineSize);
            else
                displayText = toDisplay[0].Substring(0, lineSize) + "\n\r" + toDisplay[1].Substring(0, lineSize);
            if (StaticHelpers.StaticConfig.UseSeconderyDisplay)
            {

                // Each message goes to its own .dat file in SecondaryDisplayPath, named after the
                // current time in milliseconds. Two writes in the same millisecond use the same
                // name, and the second replaces the first. Write errors are ignored, and null is
                // returned either way.
                var filePath = StaticHelpers.StaticConfig.SecondaryDisplayPath +
                               Path.DirectorySeparatorChar + DateUtility.ToMillisecondEpoch(DateTime.Now).ToString() +
                               ".dat";
                try
                {
                    using (var outputFile = new StreamWriter(filePath))
                    {
                        outputFile.WriteLine(displayText);
                    }
                }
                catch (Exception e)
                {
                    
                }
                return null;
            }
            // The frame is a single 0x0C byte followed by the code page 850 text.
            var toWrite = new List<byte>() {0x0C};
            toWrite.AddRange(Encoding.GetEncoding(850).GetBytes(displayText));
            return toWrite.ToArray();
        }

     

        /// <summary>
        /// Shows CustomerDisplayStartMessage padded with spaces to the line width but not cut, so a
        /// longer message is sent whole. It returns null when the handle contains the marker text
        /// or when the secondary display file is written. CustomerDisplayPrefix bytes, when set, go
        /// both before and after the encoded text, after the leading 0x0C.
        /// </summary>
        public static byte[] PrintToCustomerDisplayGreeting()
        {
            var lineSize = StaticHelpers.StaticConfig.CustomerDisplayCharsProLine;
            if (StaticHelpers.StaticConfig.CustomerDisplayHandle.Contains("NICHT VORHANDEN"))
                return null;
            var greeting = StaticHelpers.StaticConfig.CustomerDisplayStartMessage;

            while (greeting.Length < lineSize)
                greeting += " ";

            var toDisplay = greeting;
            if (StaticHelpers.StaticConfig.UseSeconderyDisplay)
            {

                var filePath = StaticHelpers.StaticConfig.SecondaryDisplayPath +
                               Path.DirectorySeparatorChar + DateUtility.ToMillisecondEpoch(DateTime.Now).ToString() +
                               ".dat";
                try
                {
                    using (var outputFile = new StreamWriter(filePath))
                    {
                        outputFile.WriteLine(toDisplay);
                    }
                }
                catch (Exception)
                {

                }
                return null;
            }
            var toWrite = new List<byte>() { 0x0C };
            // When a prefix is configured, its bytes appear on both sides of the text.
            if(StaticHelpers.StaticConfig.CustomerDisplayPrefix!=null)
                toWrite.AddRange(StaticHelpers.StaticConfig.CustomerDisplayPrefix);
            toWrite.AddRange(Encoding.GetEncoding(850).GetBytes(toDisplay));
            if (StaticHelpers.StaticConfig.CustomerDisplayPrefix != null)
                toWrite.AddRange(StaticHelpers.StaticConfig.CustomerDisplayPrefix);
            return toWrite.ToArray();
        }

        /// <summary>
        /// Same flow as the greeting, with the fixed text in place of the configured start message.
        /// </summary>
        public static byte[] PrintToCustomerDisplayClosed()
        {
            var lineSize = StaticHelpers.StaticConfig.CustomerDisplayCharsProLine;
            if (StaticHelpers.StaticConfig.CustomerDisplayHandle.Contains("NICHT VORHANDEN"))
                return null;
            var greeting = "!Kasse Geschlossen!";

            while (greeting.Length < lineSize)
                greeting += " ";

            var toDisplay = greeting;

            if (StaticHelpers.StaticConfig.UseSeconderyDisplay)
            {

                var filePath = StaticHelpers.StaticConfig.SecondaryDisplayPath +
                               Path.DirectorySeparatorChar + DateUtility.ToMillisecondEpoch(DateTime.Now).ToString() +
                               ".dat";
                try
                {
                    using (var outputFile = new StreamWriter(filePath))
                    {
                        outputFile.WriteLine(toDisplay);
                    }
                }
                catch (Exception)
                {

                }
                return null;
            }
            var toWrite = new List<byte>() { 0x0C };
            if (StaticHelpers.StaticConfig.CustomerDisplayPrefix != null)
                toWrite.AddRange(StaticHelpers.StaticConfig.CustomerDisplayPrefix);
            toWrite.AddRange(Encoding.GetEncoding(850).GetBytes(toDisplay));
            if (StaticHelpers.StaticConfig.CustomerDisplayPrefix != null)
                toWrite.AddRange(StaticHelpers.StaticConfig.CustomerDisplayPrefix);
            return toWrite.ToArray();
        }

        /// <summary>
        /// Routes composite items to printers through PrintersInCategoryModule, queried once per
        /// distinct category. It then renders a countermand slip for each item from the
        /// returned-item record found by its OrderIdName. All slips for all printers are
        /// concatenated into one array in dictionary order; the printer only decides whose command
        /// bytes are used. A failed driver lookup falls back to a default PrinterDriver, and a
        /// failure on one item skips only that item.
        /// </summary>
        public static async Task<byte[]> SendCountermand(List<CompositeOrderItem> orders=null)
        {
            var parser = new ReceiptTemplateParser();
            var printersAndOrders = new Dictionary<string, List<CompositeOrderItem>>();


            var printersToParse = (await PrinterDriversModule.GetAllPrinterDriverNamesArray()).ToList();
            foreach (var s in printersToParse)
            {
                printersAndOrders.Add(s, new List<CompositeOrderItem>());
            }

            foreach (var order in (orders ?? new List<CompositeOrderItem>()).DistinctBy(p => p.CategoryId))
            {
                // The assignment list comes from the module for each distinct category, and the
                // Equals test below checks the returned relations again.
                var printersForCategory =
                    await PrintersInCategoryModule.GetAllPrintersInCategoriesByCategoryId(order.CategoryId);
                foreach (var printer in printersForCategory)
                {
                    if (printer.CategoryId.Equals(order.CategoryId))
                    {
                        try
                        {
                            if (orders != null)
                                printersAndOrders[printer.AssignedPrinterDriver.Name].AddRange(orders
                                    .Where(p => p.CategoryId == order.CategoryId));
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }

            // One shared buffer collects the slips of every printer.
            var byteTransfer=new List<byte>();
            foreach (var item in printersAndOrders)
            {
                // A default driver stays in place if the name lookup throws, so items still render
                // with default command bytes.
                PrinterDriver driver=new PrinterDriver();
                try
                {
                    driver=await PrinterDriversModule.GetPrinterDriverByName(item.Key);
                }
                catch (Exception e)
                {

                }
                if (item.Value.Count != 0)
                {
                    foreach (var orderItem in item.Value)
                    {
                        try
                        {
                            // Each item triggers its own lookup. Any exception from the lookup,
                            // CountermandTemplate or GetRawPrint drops only this item.
                            var returnedOrder = await ReturnedOrderItemsModule.GetReturnedOrderItemByOrderIdName(orderItem.OrderIdName);
                            var template = parser.CountermandTemplate(orderItem, returnedOrder);
                            byteTransfer.AddRange(GetRawPrint(template, driver));
                        }
                        catch (Exception e)
                        {
                            
                        }
                    }
                }
            }
            return byteTransfer.ToArray();
        }

        /// <summary>
        /// Renders a receipt from ReceiptTemplate, with false and true as its two flags, on the
        /// configured printer using an inline copy of GetRawPrint's loop. Unlike GetRawPrint,
        /// PRINT_KITCHEN_IMAGE is not recognised and prints as text. The tail is six line feeds
        /// before the cut, and no TseTemplate slip is added. A null driver throws.
        /// </summary>
        public static async Task<byte[]> SendTempReceipt(Receipt receiptId, string table, string user, Customer customer = null)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var parser = new ReceiptTemplateParser();
            var byteWise = new List<byte>();
            var template =
                await parser.ReceiptTemplate(receiptId, table, user, false, true, customer);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    // Here any segment containing FONT counts as a font command, spaces or not.
                    // SetPrintFont returns 0 for names it does not list.
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }
            for (var i = 0; i < 6; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Builds the customer receipt. It writes init twice and the optional image bytes, then
        /// renders the receipt template inline. Next come the TseTemplate slip from GetRawPrint
        /// with its tail trimmed, and a line feed. When a bitmap is given, an optional training
        /// note, the centered bitmap and fifteen line feeds follow. It ends with the cut and the
        /// driver's cash drawer command.
        /// </summary>
        public static async Task<byte[]> SendReceipt(Receipt receiptId, string table, string user, bool returnProduct = false, byte[] bitmap = null,
            bool isTraining = false, Customer activeCustomer = null, bool printQr = false, byte[] image = null)
        {
            // The ?? fallback means a missing default printer still yields bytes, built from
            // PrinterDriver's default commands.
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId) ?? new PrinterDriver();
            var parser = new ReceiptTemplateParser();
            var byteWise = new List<byte>();
            var template =
                await parser.ReceiptTemplate(receiptId, table, user, returnProduct, false, activeCustomer);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            // The image bytes go right after the init commands and before any template text.
            if (image != null)
                byteWise.AddRange(image);

            // Because the receipt is rendered inline instead of through GetRawPrint, it has no
            // trailing feeds or cut of its own. The TseTemplate slip therefore follows the receipt
            // text directly.
            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }

            // GetRawPrint renders the TseTemplate lines as a complete slip with its own double
            // init and tail. Trimming five bytes starting six from the end then changes that tail
            // before the receipt continues.
            var templ = parser.TseTemplate(receiptId);
            byteWise.AddRange(GetRawPrint(templ, driver));
            byteWise.RemoveRange(byteWise.Count - 6, 5);

            byteWise.AddRange(driver.LineFeedCommand);
            if (bitmap != null)
            {
                if (isTraining)
                {
                    byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437("TRAINING MODE"));
                    byteWise.AddRange(driver.LineFeedCommand);
                }

                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
                // Fifteen line feeds follow the bitmap. The cut and drawer command below are added
                // whether or not a bitmap was given.
                for (var i = 0; i < 15; i++)
                {
                    byteWise.AddRange(driver.LineFeedCommand);
                }
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Web order form of SendReceipt using ReceiptWebOrderTemplate with no customer. It has no
        /// image bytes and no fallback driver, so a null driver throws. Six line feeds follow the
        /// optional training note and bitmap. After the cut and drawer command, a fixed five-byte
        /// sequence is appended twice.
        /// </summary>
        public static async Task<byte[]> SendWebOrderReceipt(Receipt receiptId, string table, string user = null, bool returnProduct = false, byte[] bitmap = null,
            bool isTraining = false)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var parser = new ReceiptTemplateParser();
            var byteWise = new List<byte>();
            var template =
                await parser.ReceiptWebOrderTemplate(receiptId, table, user, returnProduct, false, null);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            // Marker handling matches SendReceipt's inline loop, including treating any FONT
            // segment as a command.
            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }

            var templ = parser.TseTemplate(receiptId);
            byteWise.AddRange(GetRawPrint(templ, driver));
            byteWise.RemoveRange(byteWise.Count - 6, 5);

            byteWise.AddRange(driver.LineFeedCommand);
            if (bitmap != null)
            {
                if (isTraining)
                {
                    byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437("TRAINING MODE"));
                    byteWise.AddRange(driver.LineFeedCommand);
                }
                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
            }
            for (var i = 0; i < 6; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);

            // The same five fixed bytes are written twice at the very end, after the driver's own
            // OpenCashDrawerCommand.
            byteWise.AddRange(new byte[]{0x1b,0x70,0,0x78,0x78});
            byteWise.AddRange(new byte[] { 0x1b, 0x70, 0, 0x78, 0x78 });
            return byteWise.ToArray();
        }

        /// <summary>
        /// Renders CollectionReceiptTemplate built from configuration on the configured printer
        /// with the inline loop. It adds a centered bitmap when one is given, then ten line feeds,
        /// the cut and the drawer command. There is no TseTemplate slip and no catch, so a null
        /// driver or a malformed PRINT_NVN_IMAGE marker throws to the caller.
        /// </summary>
        public static async Task<byte[]> SendCollectionReceipt(byte[] bitmap, Config configuration)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var byteWise = new List<byte>();
            var template = await ReceiptTemplateParser.CollectionReceiptTemplate(configuration);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            // Same inline marker handling as SendReceipt, with no TseTemplate slip afterward.
            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }
            if (bitmap != null)
            {
                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
            }
            for (var i = 0; i < 10; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Same flow as SendCollectionReceipt, with the template taken from MonthlyReceiptTemplate.
        /// </summary>
        public static async Task<byte[]> SendMonthlyReceipt(byte[] bitmap, Config configuration)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var byteWise = new List<byte>();
            var template = await ReceiptTemplateParser.MonthlyReceiptTemplate(configuration);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }
            if (bitmap != null)
            {
                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
            }
            for (var i = 0; i < 10; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Same flow as SendCollectionReceipt, with the template taken from StartReceiptTemplate.
        /// </summary>
        public static async Task<byte[]> SendStartReceipt(byte[] bitmap, Config configuration)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var byteWise = new List<byte>();
            var template = await ReceiptTemplateParser.StartReceiptTemplate(configuration);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }
            if (bitmap != null)
            {
                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
            }
            for (var i = 0; i < 10; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Same flow as SendCollectionReceipt, with the template taken from YearlyReceiptTemplate.
        /// </summary>
        public static async Task<byte[]> SendAnnualReceipt(byte[] bitmap, Config configuration)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var byteWise = new List<byte>();
            var template = await ReceiptTemplateParser.YearlyReceiptTemplate(configuration);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }
            if (bitmap != null)
            {
                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
            }
            for (var i = 0; i < 10; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);
            return byteWise.ToArray();
        }

        /// <summary>
        /// Overload that takes table, user and the return flag from LevelDetailText, PersonnelName
        /// and IsReversal on the receipt. picturePrint goes after the init commands. There is no
        /// training option and no fallback driver, so a null driver throws. After the TseTemplate
        /// slip and optional centered bitmap come six line feeds, the cut, the drawer command and
        /// the fixed five-byte sequence twice.
        /// </summary>
        public static async Task<byte[]> SendReceipt(Receipt receiptId, byte[] bitmap = null,
            Customer customer = null, byte[] picturePrint = null)
        {
            var driver = await PrinterDriversModule.GetPrinterDriverById(Utility.StaticHelpers.StaticConfig.DefaultPrinterId);
            var parser = new ReceiptTemplateParser();
            var byteWise = new List<byte>();
            var template = await parser.ReceiptTemplate(receiptId, receiptId.LevelDetailText, receiptId.PersonnelName, receiptId.IsReversal, false, customer);

            byteWise.AddRange(driver.InitPrinterCommand);
            byteWise.AddRange(driver.InitPrinterCommand);

            if (picturePrint != null)
                byteWise.AddRange(picturePrint);

            // Same inline loop as the first SendReceipt overload, so the receipt text is followed
            // directly by the TseTemplate slip.
            foreach (var line in template)
            {
                var text = line;
                foreach (var inv in SplitSpecial(text))
                {
                    var containsSomething = false;
                    if (inv.Equals("ALIGN_LEFT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignLeft);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_RIGHT"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignRight);
                        containsSomething = true;
                    }
                    if (inv.Equals("ALIGN_CENTER"))
                    {
                        byteWise.AddRange(driver.SetTextAlignCommand);
                        byteWise.Add(driver.AlignCenter);
                        containsSomething = true;
                    }
                    if (inv.Contains("FONT"))
                    {
                        byteWise.AddRange(driver.SetPrintModeCommand);
                        byteWise.Add(SetPrintFont(inv));
                        containsSomething = true;
                    }
                    if (inv.Contains("<br>"))
                    {
                        foreach (var subStr in SplitChevrons(inv, "br"))
                        {
                            if (!string.IsNullOrWhiteSpace(subStr) && subStr.Equals("br"))
                                byteWise.AddRange(driver.LineFeedCommand);
                            else if (!string.IsNullOrWhiteSpace(subStr))
                                byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(subStr));
                        }
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NV_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvImageCommand);
                        if (inv.Contains("NORMAL"))
                            byteWise.Add(0x30);
                        containsSomething = true;
                    }
                    if (inv.Contains("PRINT_NVN_IMAGE"))
                    {
                        byteWise.AddRange(driver.PrintNvnImageCommandStart);
                        var invParse = inv.Split('_');
                        byteWise.Add(byte.Parse(invParse[3]));
                        byteWise.Add(byte.Parse(invParse[4]));
                        byteWise.Add(byte.Parse(invParse[5]));
                        byteWise.Add(byte.Parse(invParse[6]));
                        byteWise.Add(byte.Parse(invParse[7]));
                        byteWise.Add(byte.Parse(invParse[8]));
                        containsSomething = true;
                    }
                    if (!string.IsNullOrWhiteSpace(inv) && !containsSomething)
                    {
                        byteWise.AddRange(CommandParser.GetByteArrayFromUtf8TextToPc437(inv));
                    }
                }
            }

            var templ = parser.TseTemplate(receiptId);
            byteWise.AddRange(GetRawPrint(templ, driver));
            // The same trim removes five bytes starting six from the end of the TseTemplate slip's
            // tail.
            byteWise.RemoveRange(byteWise.Count - 6, 5);

            byteWise.AddRange(driver.LineFeedCommand);
            if (bitmap != null)
            {
                byteWise.AddRange(driver.SetTextAlignCommand);
                byteWise.Add(driver.AlignCenter);
                byteWise.AddRange(bitmap);
            }
            for (var i = 0; i < 6; i++)
            {
                byteWise.AddRange(driver.LineFeedCommand);
            }
            byteWise.AddRange(driver.CutPaperCommand);
            byteWise.AddRange(driver.OpenCashDrawerCommand);

            byteWise.AddRange(new byte[] { 0x1b, 0x70, 0, 0x78, 0x78 });
            byteWise.AddRange(new byte[] { 0x1b, 0x70, 0, 0x78, 0x78 });
            return byteWise.ToArray();
        }

        /// <summary>
        /// Maps an exact FONT_ name to a print-mode byte; an unknown name returns 0. Names with B
        /// pass fontTypeB, which adds 1. Every listed name sets proportional, which adds 2. Further
        /// letters add bold 8, underline 128, double height 16 and double width 32. For example,
        /// FONT_BPBU gives 1 + 2 + 8 + 128 = 139.
        /// </summary>
        public static byte SetPrintFont(String command)
        {
            byte fontByte = 0;

            // The four-argument overload has no condensed bit, so FONT_AP is 2, FONT_APB is 2 + 8
            // = 10 and FONT_APBU is 138.
            if (command.Equals("FONT_AP"))
                fontByte = SetPrintMode(false, true, false, false);

            // FONT_APC uses the eight-argument overload: proportional 2 plus condensed 4 gives 6.
            if (command.Equals("FONT_APC"))
                fontByte = SetPrintMode(false, true, true, false, false,false,false, false);

            if (command.Equals("FONT_APB"))
                fontByte = SetPrintMode(false, true, true, false);

            if (command.Equals("FONT_APBU"))
                fontByte = SetPrintMode(false, true, true, true);

            if (command.Equals("FONT_BP"))
                fontByte = SetPrintMode(true, true, false, false);

            if (command.Equals("FONT_BPC"))
                fontByte = SetPrintMode(true, true, true, false, false,false,false,false);

            if (command.Equals("FONT_BPB"))
                fontByte = SetPrintMode(true, true, true, false);

            if (command.Equals("FONT_BPBU"))
                fontByte = SetPrintMode(true, true, true, true);

            // From here on, names use the eight-argument overload, whose third argument is
            // condensedMode, so each also gets 4. FONT_APDH is 2 + 4 + 16 = 22, and FONT_APBDHDWU
            // is 2 + 4 + 8 + 16 + 32 + 128 = 190.
            if (command.Equals("FONT_APDH"))
                fontByte = SetPrintMode(false, true, true, false, true, false, false,false);

            if (command.Equals("FONT_APBDH"))
                fontByte = SetPrintMode(false, true, true, true, true, false, false, false);

            if (command.Equals("FONT_APBDHU"))
                fontByte = SetPrintMode(false, true, true, true, true, false, false, true);

            if (command.Equals("FONT_APDW"))
                fontByte = SetPrintMode(false, true, true, false, false, true, false, false);

            if (command.Equals("FONT_APBDW"))
                fontByte = SetPrintMode(false, true, true, true, false, true, false, false);

            if (command.Equals("FONT_APBDWU"))
                fontByte = SetPrintMode(false, true, true, true, false, true, false, true);

            if (command.Equals("FONT_APBDHDW"))
                fontByte = SetPrintMode(false, true, true, true, true, true, false, false);

            if (command.Equals("FONT_APBDHDWU"))
                fontByte = SetPrintMode(false, true, true, true, true, true, false, true);

            // The FONT_B names repeat the FONT_A ones with fontTypeB set, so each value is one
            // higher: FONT_BPDH is 23.
            if (command.Equals("FONT_BPDH"))
                fontByte = SetPrintMode(true, true, true, false, true, false, false,false);

            if (command.Equals("FONT_BPBDH"))
                fontByte = SetPrintMode(true, true, true, true, true, false, false, false);

            if (command.Equals("FONT_BPBDHU"))
                fontByte = SetPrintMode(true, true, true, true, true, false, false, true);

            if (command.Equals("FONT_BPDW"))
                fontByte = SetPrintMode(true, true, true, false, false, true, false, false);

            if (command.Equals("FONT_BPBDW"))
                fontByte = SetPrintMode(true, true, true, true, false, true, false, false);

            if (command.Equals("FONT_BPBDWU"))
                fontByte = SetPrintMode(true, true, true, true, false, true, false, true);

            if (command.Equals("FONT_BPBDHDW"))
                fontByte = SetPrintMode(true, true, true, true, true, true, false, false);

            if (command.Equals("FONT_BPBDHDWU"))
                fontByte = SetPrintMode(true, true, true, true, true, true, false, true);


            return fontByte;
        }

        /// <summary>
        /// Packs four flags into one byte: fontTypeB 1, proportional 2, bold 8 and underline 128.
        /// With all four set the result is 139, the largest value this overload returns.
        /// </summary>
        public static byte SetPrintMode(bool fontTypeB, bool proportionalMode, bool boldMode, bool underlineMode)
        {
            byte setPrintModeValue = 0;

            if (fontTypeB)
                setPrintModeValue = 1;
            if (proportionalMode)
                setPrintModeValue += 2;
            if (boldMode)
                setPrintModeValue += 8;
            if (underlineMode)
                setPrintModeValue += 128;

            return setPrintModeValue;
        }

        /// <summary>
        /// Each flag owns one bit: 1, 2, 4, 8, 16, 32, 64 and 128 in parameter order, so the sum
        /// never exceeds 255 and always fits the byte. No name in SetPrintFont passes italicMode as
        /// true, so bit 64 never comes from there.
        /// </summary>
        public static byte SetPrintMode(bool fontTypeB, bool proportionalMode, bool condensedMode, bool boldMode, bool doubleHightMode, bool doubleWidthMode, bool italicMode, bool underlineMode)
        {
            byte setPrintModeValue = 0;

            if (fontTypeB)
                setPrintModeValue = 1;
            if (proportionalMode)
                setPrintModeValue += 2;
            if (condensedMode)
                setPrintModeValue += 4;
            if (boldMode)
                setPrintModeValue += 8;
            if (doubleHightMode)
                setPrintModeValue += 16;
            if (doubleWidthMode)
                setPrintModeValue += 32;
            if (italicMode)
                setPrintModeValue += 64;
            if (underlineMode)
                setPrintModeValue += 128;

            return setPrintModeValue;
        }
    }
}
