using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Print
{
    /// <summary>
    /// Builds the text layouts of all receipts as template lines for TemplateParser.GetRawPrint:
    /// text is printed as it stands, "&lt;br&gt;" feeds a line, "[({ALIGN_CENTER})]" / "[({FONT_APB})]" switch the printer mode.
    /// Report layouts (Z, X, statistic) keep their [PLACEHOLDERS], which TemplateParser fills.
    /// Header and footer come from ~/BlitzKasseSettings/Templates/*.tpl (written by the company and register settings).
    /// </summary>
    public class ReceiptTemplateParser
    {
        private const int LineWidth = 42;
        private const string Br = "<br>";
        private const string Center = "[({ALIGN_CENTER})]";
        private const string Left = "[({ALIGN_LEFT})]";
        private const string Bold = "[({FONT_APB})]";
        private const string Big = "[({FONT_APBDHDW})]";
        private const string Normal = "[({FONT_AP})]";
        private static readonly string Line = new string('-', LineWidth);

        #region Reports (Z, X, statistic)

        public IEnumerable<string> DrawerPullTemplate()
        {
            return ReportTemplate("Z-BERICHT Nr. [REPORTSNUMBER]", true);
        }

        public IEnumerable<string> StatisticTemplate()
        {
            return ReportTemplate("STATISTIK", true);
        }

        public IEnumerable<string> XPullTemplate()
        {
            return ReportTemplate("BEDIENERBERICHT (X)", false);
        }

        private static IEnumerable<string> ReportTemplate(string title, bool withCategories)
        {
            var lines = new List<string>
            {
                Center, "[HEADER]", Big, title, Br, Normal, Left,
                "Bediener:       [USERNAME]" + Br,
                "Gerät:          [DEVICEID]" + Br,
                "Von:            [STARTDATE]" + Br,
                "Bis:            [ENDDATE]" + Br,
                "Belege:         [STARTBONNUMBER] - [ENDBONNUMBER]" + Br,
                "[DOUBLELINE]" + Br,
                Bold, "Umsatz ([CURRENCYSNAME])   [TOTALPRICE]" + Br, Normal,
                "Netto               [TOTALPRICEWITHOUTTAX]" + Br,
                "MwSt                [TOTALTAX]" + Br,
                "[LINE]" + Br,
                "Umsatz je Steuersatz:" + Br,
                "[TOTALSUMMSPROTAX]",
                "Steuer je Steuersatz:" + Br,
                "[ABSOLUTEVALUESPROTAX]",
                "[LINE]" + Br,
                "Bar                 [TOTALPRICECASHPAYMENT]" + Br,
                "MwSt Bar            [TOTALTAXCASHPAYMENT]" + Br,
                "EC-Karte            [TOTALPRICEECPAYMENT]" + Br,
                "MwSt EC-Karte       [TOTALTAXECPAYMENT]" + Br,
                "Storno              [TOTALPRICESTORNO]" + Br,
                "[LINE]" + Br,
                "Anzahl Belege       [TOTALINVOICESCOUNT]" + Br,
                "Anzahl Artikel      [TOTALSOLDPRODUCTSCOUNT]" + Br,
                "Einlagen    [TOTALINPUTMONEYCOUNT] x [TOTALINPUTMONEY]" + Br,
                "Entnahmen   [TOTALOUTPUTMONEYCOUNT] x [TOTALOUTPUTMONEY]" + Br,
                "[LINE]" + Br,
                "Anfangsbestand      [STARTCASHINCASHBOX]" + Br,
                "Kassenbestand       [CASHINCASHBOX]" + Br
            };
            if (withCategories)
            {
                lines.Add("[LINE]" + Br);
                lines.Add("Umsatz je Warengruppe:" + Br);
                lines.Add("[TOTALCATEGORIESSTATISTIC]");
                lines.Add("[CUSTOMBARCODE]");
            }
            lines.Add("[DOUBLELINE]" + Br);
            return lines;
        }

        #endregion

        #region Receipts

        public async Task<IEnumerable<string>> ReceiptTemplate(Receipt receipt, string table, string user, bool returnProduct,
            bool tempReceipt, Customer customer)
        {
            var lines = new List<string>();
            lines.AddRange(HeaderLines("Bon_header.tpl"));
            if (tempReceipt)
                lines.AddRange(new[] { Center, Bold, "ZWISCHENRECHNUNG", Br, "Kein Kassenbeleg", Br, Normal, Left });
            if (returnProduct || receipt.IsReversal)
                lines.AddRange(new[] { Center, Bold, "STORNO", Br, Normal, Left });
            lines.AddRange(ReceiptInfoLines(receipt, table, user));
            lines.AddRange(ItemLines(receipt, true));
            lines.AddRange(TotalLines(receipt));
            lines.AddRange(CustomerLines(customer));
            lines.AddRange(FooterLines());
            return lines;
        }

        public async Task<IEnumerable<string>> ReceiptWebOrderTemplate(Receipt receipt, string table, string user, bool returnProduct,
            bool tempReceipt, Customer customer)
        {
            var lines = new List<string> { Center, Big, "Abholnummer", Br, table ?? receipt.LevelDetailText, Br, Normal, Left };
            lines.AddRange(await ReceiptTemplate(receipt, table, user ?? receipt.PersonnelName, returnProduct, tempReceipt, customer));
            return lines;
        }

        public async Task<IEnumerable<string>> AllowanceReceiptTemplate(Receipt receipt, string table, string user, Customer customer)
        {
            var lines = new List<string>();
            lines.AddRange(HeaderLines("Bewirtungsbeleg_header.tpl"));
            lines.AddRange(new[] { Center, Bold, "BEWIRTUNGSBELEG", Br, Normal, Left });
            lines.AddRange(ReceiptInfoLines(receipt, table, user));
            lines.AddRange(ItemLines(receipt, true));
            lines.AddRange(TotalLines(receipt));
            lines.AddRange(CustomerLines(customer));
            var form = ReadTemplate("Bewirtungsbeleg.tpl");
            if (form.Count == 0)
            {
                form = new List<string>
                {
                    "Angaben zum Nachweis der Höhe und der" + Br, "betrieblichen Veranlassung von Bewirtungs-" + Br,
                    "aufwendungen (Par.4 Abs.5 Nr.2 EStG)" + Br, Br,
                    "Tag der Bewirtung: " + FormatDate(receipt.Date) + Br, Br,
                    "Ort der Bewirtung:" + Br, Line + Br,
                    "Bewirtete Person(en):" + Br, Line + Br, Line + Br,
                    "Anlass der Bewirtung:" + Br, Line + Br,
                    "Höhe der Aufwendungen: " + Money(receipt.Summ) + Br,
                    "Trinkgeld: " + Line.Substring(0, 20) + Br, Br,
                    "Ort, Datum: " + Line.Substring(0, 28) + Br, Br,
                    "Unterschrift: " + Line.Substring(0, 26) + Br
                };
            }
            lines.AddRange(form.Select(l => l.EndsWith(Br) ? l : l + Br));
            return lines;
        }

        public async Task<IEnumerable<string>> ShipmentReceiptTemplate(Receipt receipt, string table, string user, Customer customer)
        {
            var lines = new List<string>();
            lines.AddRange(HeaderLines("Bon_header.tpl"));
            lines.AddRange(new[] { Center, Bold, "LIEFERSCHEIN", Br, Normal, Left });
            lines.AddRange(ReceiptInfoLines(receipt, table, user));
            lines.AddRange(CustomerLines(customer));
            if (!string.IsNullOrWhiteSpace(receipt.ShippingAdress))
            {
                lines.Add("Lieferadresse:" + Br);
                lines.AddRange(receipt.ShippingAdress.Split('\n').Select(s => s.Trim() + Br));
                lines.Add(Line + Br);
            }
            lines.AddRange(ItemLines(receipt, false));
            lines.Add(Br + "Ware erhalten:" + Br + Br + "Unterschrift: " + Line.Substring(0, 26) + Br);
            return lines;
        }

        public IEnumerable<string> TseTemplate(Receipt receipt)
        {
            var lines = new List<string>();
            if (string.IsNullOrWhiteSpace(receipt?.SecureElementSerial) || receipt.SecureElementCounter == 0)
                return lines;
            lines.Add(Line + Br);
            lines.Add("TSE-Transaktion: " + receipt.SecureElementSequence + Br);
            lines.Add("TSE-Signaturzähler: " + receipt.SecureElementCounter + Br);
            lines.Add("TSE-Start: " + FormatDate(receipt.SecureElementStartTime) + Br);
            lines.Add("TSE-Ende: " + FormatDate(receipt.SecureElementEndTime != 0 ? receipt.SecureElementEndTime : receipt.SecureElementLogTime) + Br);
            lines.Add("TSE-Seriennummer:" + Br);
            lines.AddRange(Wrap(receipt.SecureElementSerial));
            lines.Add("Kassen-Seriennummer: " + receipt.SecureElementClient + Br);
            if (!string.IsNullOrWhiteSpace(receipt.SecureElementAlgorithm))
                lines.Add("Signatur-Algorithmus: " + receipt.SecureElementAlgorithm + Br);
            if (!string.IsNullOrWhiteSpace(receipt.ReceiptsSignature))
            {
                lines.Add("TSE-Signatur:" + Br);
                lines.AddRange(Wrap(receipt.ReceiptsSignature));
            }
            return lines;
        }

        public async Task<IEnumerable<string>> DiscountCouponTemplate(string couponName, string discountValue)
        {
            var lines = new List<string>();
            lines.AddRange(HeaderLines("Bon_header.tpl"));
            lines.AddRange(new[] { Center, Big, "GUTSCHEIN", Br, Normal, Bold, couponName + Br, discountValue + Br, Normal });
            lines.Add("Ausgestellt: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + Br);
            lines.Add(Left);
            return lines;
        }

        #endregion

        #region Kitchen and order slips

        public async Task<IEnumerable<string>> ParseKitchenReceipt(OrderItem order)
        {
            var composite = order as CompositeOrderItem;
            var lines = new List<string> { Center, Bold, "FERTIG", Br, Normal, Left };
            if (composite != null)
                lines.Add("Tisch: " + composite.TableName + "  " + composite.UserName + Br);
            lines.Add(Bold + order.ProductCount + " x " + KitchenName(order) + Br + Normal);
            lines.AddRange(OrderDetailLines(order));
            lines.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm") + Br);
            return lines;
        }

        public async Task<IEnumerable<string>> ParseKitchenReceipt(SoldProduct order)
        {
            var lines = new List<string> { Center, Bold, "FERTIG", Br, Normal, Left };
            lines.Add("Beleg: " + order.ReceiptNumber + "  " + order.UserName + Br);
            lines.Add(Bold + order.Count + " x " + order.Name + Br + Normal);
            if (!string.IsNullOrWhiteSpace(order.SupplementName))
                lines.Add("   " + order.SupplementName + Br);
            if (!string.IsNullOrWhiteSpace(order.Additions))
                lines.Add("   " + order.Additions + Br);
            lines.Add(FormatDate(order.Date) + Br);
            return lines;
        }

        /// <summary>One slip per order line (single-item printing).</summary>
        public async Task<IEnumerable<string>> ParseBalanceListItemsAsync(OrderItem order, bool runReceipt)
        {
            var composite = order as CompositeOrderItem;
            var lines = new List<string>();
            if (composite != null)
                lines.AddRange(new[] { Center, Bold, composite.TableName + Br, Normal, Left, composite.UserName + "  " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + Br });
            lines.Add(Big + order.ProductCount + " x " + KitchenName(order) + Br + Normal);
            lines.AddRange(OrderDetailLines(order));
            if (runReceipt)
                lines.Add(Money(order.ProductPrice * order.ProductCount) + Br);
            return lines;
        }

        /// <summary>The order list for one kitchen/bar printer.</summary>
        public IEnumerable<string> BalanceReceiptTemplate(string printerName, string table, string level, string user,
            IEnumerable<OrderItem> orders, bool runReceipt = false)
        {
            var lines = new List<string>
            {
                Center, Big, "BESTELLUNG", Br, Normal, Bold, table + Br, Normal, Left,
                level + "  " + user + Br, printerName + "  " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") + Br, Line + Br
            };
            foreach (var order in orders.Where(o => o != null).OrderBy(o => o.CourseNumber))
            {
                lines.Add(Bold + order.ProductCount + " x " + KitchenName(order) + Br + Normal);
                lines.AddRange(OrderDetailLines(order));
            }
            lines.Add(Line + Br);
            return lines;
        }

        /// <summary>The order slip of the self-order terminal (with prices).</summary>
        public IEnumerable<string> TerminalOrderReceiptTemplate(string receiptId, string table, string level, string user,
            List<CompositeOrderItem> orders)
        {
            var lines = new List<string> { Center, Big, "BESTELLUNG", Br, table + Br, Normal, Left, level + "  " + user + Br, Line + Br };
            foreach (var order in orders)
            {
                lines.Add(Row(order.ProductCount + " x " + order.ProductName, Money(order.ProductPrice * order.ProductCount)) + Br);
                lines.AddRange(OrderDetailLines(order));
            }
            lines.Add(Line + Br);
            lines.Add(Bold + Row("SUMME", Money(orders.Sum(o => o.ProductPrice * o.ProductCount))) + Br + Normal);
            return lines;
        }

        public IEnumerable<string> CountermandTemplate(CompositeOrderItem order, ReturnedOrderItem returned)
        {
            var lines = new List<string>
            {
                Center, Big, "*** STORNO ***", Br, Normal, Bold, order.TableName + Br, Normal, Left,
                Bold + order.ProductCount + " x " + KitchenName(order) + Br + Normal
            };
            lines.AddRange(OrderDetailLines(order));
            if (returned != null)
            {
                lines.Add("Storniert von: " + returned.ReversalUserName + Br);
                if (!string.IsNullOrWhiteSpace(returned.ReversalComment))
                    lines.Add("Grund: " + returned.ReversalComment + Br);
            }
            lines.Add(DateTime.Now.ToString("dd.MM.yyyy HH:mm") + Br);
            return lines;
        }

        #endregion

        #region RKSV receipts (Austria)

        public static async Task<IEnumerable<string>> StartReceiptTemplate(Config config)
        {
            return RksvTemplate(config, "STARTBELEG");
        }

        public static async Task<IEnumerable<string>> CollectionReceiptTemplate(Config config)
        {
            return RksvTemplate(config, "SAMMELBELEG");
        }

        public static async Task<IEnumerable<string>> MonthlyReceiptTemplate(Config config)
        {
            return RksvTemplate(config, "MONATSBELEG");
        }

        public static async Task<IEnumerable<string>> YearlyReceiptTemplate(Config config)
        {
            return RksvTemplate(config, "JAHRESBELEG");
        }

        private static IEnumerable<string> RksvTemplate(Config config, string title)
        {
            var lines = new List<string>();
            lines.AddRange(HeaderLines("Bon_header.tpl"));
            lines.AddRange(new[] { Center, Big, title, Br, Normal, Left });
            lines.Add("Kassen-ID: " + config.RegisterName + Br);
            lines.Add("Beleg-Nr.: " + config.ReceiptPrefix + config.LastReceiptId + Br);
            lines.Add("Datum: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + Br);
            lines.Add(Line + Br);
            lines.Add(Bold + Row("Betrag " + config.CurrencyName, Money(0f)) + Br + Normal);
            lines.Add(Row("Umsatzzähler", Money(config.Turnover / 100f)) + Br);
            if (config.RksvTrainingMode)
                lines.Add("TRAININGSBUCHUNG" + Br);
            return lines;
        }

        #endregion

        #region Helpers

        private static string TemplateDirectory =>
            Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + "BlitzKasseSettings" +
            Path.DirectorySeparatorChar + "Templates";

        private static List<string> ReadTemplate(string fileName)
        {
            try
            {
                var path = TemplateDirectory + Path.DirectorySeparatorChar + fileName;
                return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>The header file the company settings write; without it the company data of the config.</summary>
        private static IEnumerable<string> HeaderLines(string fileName)
        {
            var lines = new List<string> { Center };
            var header = ReadTemplate(fileName);
            if (header.Count == 0)
            {
                Config config = null;
                try
                {
                    config = StaticHelpers.StaticConfig;
                }
                catch (Exception)
                {
                    // ohne Konfiguration kein Kopf
                }
                if (config != null)
                {
                    header = new[] { config.CompanyName, config.CompanyAdress, (config.CompanyZip + " " + config.CompanyCity).Trim(), config.CompanyTaxId }
                        .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s + Br).ToList();
                }
            }
            lines.AddRange(header);
            lines.Add(Br);
            lines.Add(Left);
            return lines;
        }

        private static IEnumerable<string> FooterLines()
        {
            var footer = ReadTemplate("Bon_footer.tpl");
            if (footer.Count == 0)
            {
                try
                {
                    var text = StaticHelpers.StaticConfig?.ReceiptFooter;
                    if (!string.IsNullOrWhiteSpace(text))
                        footer.Add(text);
                }
                catch (Exception)
                {
                    // ohne Konfiguration kein Fuß
                }
            }
            var lines = new List<string> { Br, Center };
            lines.AddRange(footer.Select(l => l.EndsWith(Br) ? l : l + Br));
            lines.Add(Left);
            return lines;
        }

        private static IEnumerable<string> ReceiptInfoLines(Receipt receipt, string table, string user)
        {
            return new[]
            {
                "Beleg-Nr.: " + receipt.ReceiptNumber + Br,
                "Datum: " + FormatDate(receipt.Date) + Br,
                "Tisch: " + (table ?? receipt.LevelDetailText) + Br,
                "Bediener: " + (user ?? receipt.PersonnelName) + Br,
                Line + Br
            };
        }

        private static IEnumerable<string> ItemLines(Receipt receipt, bool withPrices)
        {
            var lines = new List<string>();
            var letters = TaxLetters(receipt);
            foreach (var item in receipt.ReceiptItems ?? new List<SoldProduct>())
            {
                if (withPrices)
                    lines.Add(Row(item.Count + " x " + item.Name, Money(item.Price * item.Count) + " " + letters[item.Tax]) + Br);
                else
                    lines.Add(item.Count + " x " + item.Name + Br);
                if (withPrices && item.Count != 1)
                    lines.Add("    je " + Money(item.Price) + Br);
                if (!string.IsNullOrWhiteSpace(item.SupplementName))
                    lines.Add("    " + item.SupplementName + Br);
                if (!string.IsNullOrWhiteSpace(item.Additions))
                    lines.Add("    " + item.Additions + Br);
            }
            lines.Add(Line + Br);
            return lines;
        }

        private static IEnumerable<string> TotalLines(Receipt receipt)
        {
            var lines = new List<string>();
            if (Math.Abs(receipt.DiscountSum) > 0.001f)
                lines.Add(Row("Rabatt", Money(-receipt.DiscountSum)) + Br);
            lines.Add(Bold + Row("SUMME " + CurrencyName(), Money(receipt.Summ)) + Br + Normal);
            var cash = string.IsNullOrWhiteSpace(receipt.PaymentMode) || receipt.PaymentMode.Contains(PaidOrders.PaymentModeCasch);
            lines.Add(Row(cash ? "Bar" : receipt.PaymentMode, Money(cash && receipt.MoneyGiven != 0 ? receipt.MoneyGiven : receipt.Summ)) + Br);
            if (cash && Math.Abs(receipt.ReturnMoney) > 0.001f)
                lines.Add(Row("Rückgeld", Money(receipt.ReturnMoney)) + Br);
            if (Math.Abs(receipt.TippingMoney) > 0.001f)
                lines.Add(Row("Trinkgeld", Money(receipt.TippingMoney)) + Br);
            lines.Add(Line + Br);
            lines.Add("   MwSt%      Netto      MwSt     Brutto" + Br);
            var letters = TaxLetters(receipt);
            // die Steuersummen, wie CalculateReceipt sie gebucht hat
            foreach (var tax in receipt.TaxProducts.Where(t => letters.ContainsKey(t.TaxValue)).OrderByDescending(t => t.TaxValue))
                lines.Add($"{letters[tax.TaxValue]} {tax.TaxValue,5:0.0}% {tax.TotalNetto,10:0.00}{tax.TotalAbsoluteTax,10:0.00}{tax.TotalBrutto,11:0.00}" + Br);
            lines.Add(Line + Br);
            if (!string.IsNullOrWhiteSpace(receipt.Comment))
                lines.Add(receipt.Comment + Br);
            return lines;
        }

        private static IEnumerable<string> CustomerLines(Customer customer)
        {
            if (customer == null)
                return new string[0];
            var lines = new[]
                {
                    "Kunde: " + customer.CustomerNumber, customer.CustomerCompany, customer.CustomerName, customer.CustomerAddress,
                    (customer.CustomerZip + " " + customer.CustomerCity).Trim()
                }
                .Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s + Br).ToList();
            lines.Add(Line + Br);
            return lines;
        }

        private static IEnumerable<string> OrderDetailLines(OrderItem order)
        {
            var lines = new List<string>();
            if (!string.IsNullOrWhiteSpace(order.ProductSupplementName))
                lines.Add("   " + order.ProductSupplementName + Br);
            if (order.ProductAdditionsList != null)
                lines.AddRange(order.ProductAdditionsList.Where(a => a != null)
                    .Select(a => "   " + (a.Without ? "OHNE " : "MIT ") + (string.IsNullOrWhiteSpace(a.KitchenName) ? a.Name : a.KitchenName) + Br));
            if (!string.IsNullOrWhiteSpace(order.Comment))
                lines.Add("   " + order.Comment + Br);
            if (order.PlaceNumber > 0)
                lines.Add("   Platz " + order.PlaceNumber + Br);
            return lines;
        }

        private static string KitchenName(OrderItem order)
        {
            var composite = order as CompositeOrderItem;
            return composite != null && !string.IsNullOrWhiteSpace(composite.ProductKitchenName)
                ? composite.ProductKitchenName
                : order.ProductName;
        }

        /// <summary>A, B, C … per tax rate of the receipt, highest rate first.</summary>
        private static Dictionary<float, string> TaxLetters(Receipt receipt)
        {
            return (receipt.ReceiptItems ?? new List<SoldProduct>()).Select(i => i.Tax).Distinct().OrderByDescending(t => t)
                .Select((tax, index) => new { tax, letter = ((char)('A' + index)).ToString() })
                .ToDictionary(x => x.tax, x => x.letter);
        }

        private static string CurrencyName()
        {
            try
            {
                var name = StaticHelpers.StaticConfig?.CurrencyName;
                return string.IsNullOrWhiteSpace(name) ? "EUR" : name;
            }
            catch (Exception)
            {
                return "EUR";
            }
        }

        private static string Row(string left, string right)
        {
            var space = LineWidth - right.Length - 1;
            if (left.Length > space)
                left = left.Substring(0, space);
            return left.PadRight(space) + " " + right;
        }

        private static string Money(float value)
        {
            return value.ToString("0.00");
        }

        private static string FormatDate(long millisecondEpoch)
        {
            return DateUtility.FromMillisecondEpoch(default(DateTime), millisecondEpoch).ToString("dd.MM.yyyy HH:mm:ss");
        }

        private static IEnumerable<string> Wrap(string text)
        {
            for (var i = 0; i < text.Length; i += LineWidth)
                yield return text.Substring(i, Math.Min(LineWidth, text.Length - i)) + Br;
        }

        #endregion
    }
}
