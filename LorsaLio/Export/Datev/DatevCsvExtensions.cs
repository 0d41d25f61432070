using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LorsaLio.Utility;
using IxnoNo;
using DrawerPullModel = IxnoNo.Wrappers.ReportContainer.DrawerPullModel;

namespace LorsaLio.Export.Datev
{
    /// <summary>
    /// DATEV-Buchungsstapel (EXTF, CSV) der Kasse: jede Zeile bucht die Kasse (Konto 1000) gegen das Erlöskonto des Steuersatzes
    /// (Tax.Description, wie im XML-Export). Einnahmen stehen im Soll der Kasse, Stornos und Entnahmen im Haben.
    /// </summary>
    public static class DatevCsvExtensions
    {
        private const string CashAccount = "1000";

        private static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        /// <summary>Tagessummen je Steuersatz aus den verkauften Artikeln.</summary>
        public static IEnumerable<string> ToDatevCsvX(this List<SoldProduct> soldProducts, Config config, IEnumerable<Tax> taxes)
        {
            var rows = soldProducts
                .GroupBy(p => new { Day = DateUtility.FromMillisecondEpoch(default(DateTime), p.Date).Date, p.Tax })
                .OrderBy(g => g.Key.Day)
                .Select(g => Row(g.Sum(p => p.Price * p.Count), g.Key.Tax, taxes, g.Key.Day, g.Min(p => p.ReceiptNumber),
                    "Tageslosung " + g.Key.Tax.ToString("0.##", German) + "%"));
            return Stapel(config, soldProducts.Select(p => p.Date), rows);
        }

        /// <summary>Eine Zeile je Beleg und Steuersatz.</summary>
        public static IEnumerable<string> ToDatevCsvCompressed(this IEnumerable<Receipt> receipts, Config config, IEnumerable<Tax> taxes)
        {
            var list = receipts.ToList();
            var rows = list.SelectMany(r => (r.ReceiptItems ?? new List<SoldProduct>()).GroupBy(i => i.Tax)
                .Select(g => Row(g.Sum(i => i.Price * i.Count), g.Key, taxes, DateUtility.FromMillisecondEpoch(default(DateTime), r.Date),
                    r.ReceiptNumber, (r.IsReversal ? "Storno Beleg " : "Beleg ") + r.ReceiptNumber)));
            return Stapel(config, list.Select(r => r.Date), rows);
        }

        /// <summary>Eine Zeile je Steuersatz eines Z-Berichts.</summary>
        public static IEnumerable<string> ToDatevCsvExtended(this DrawerPullModel drawerPull, Config config, IEnumerable<Tax> taxes)
        {
            DateTime.TryParse(drawerPull.EndDate, out var endDate);
            DateTime.TryParse(drawerPull.StartDate, out var startDate);
            var rows = (drawerPull.Entries ?? new IxnoNo.Wrappers.ReportContainer.DrawerTaxReportRow[0])
                .Select(e => Row((float)e.WithTaxSum, e.TaxValue, taxes, endDate, drawerPull.ReportNumber.ToString(),
                    "Z-Bericht " + drawerPull.ReportNumber + " " + e.TaxValue.ToString("0.##", German) + "%"));
            return Stapel(config, new[] { startDate.ToMillisecondEpoch(), endDate.ToMillisecondEpoch() }, rows);
        }

        private static IEnumerable<string> Stapel(Config config, IEnumerable<long> dates, IEnumerable<string> rows)
        {
            var days = dates.Select(d => DateUtility.FromMillisecondEpoch(default(DateTime), d)).DefaultIfEmpty(DateTime.Now).ToList();
            var from = days.Min();
            var to = days.Max();
            var lines = new List<string>
            {
                string.Join(";", "\"EXTF\"", "700", "21", "\"Buchungsstapel\"", "12", DateTime.Now.ToString("yyyyMMddHHmmssfff"), "",
                    "\"BK\"", "\"\"", "\"\"", config?.DatevExportInvoiceId, config?.DatevExportCustomerId, from.Year + "0101", "4",
                    from.ToString("yyyyMMdd"), to.ToString("yyyyMMdd"), "\"Kasse\"", "\"\"", "1", "0", "0", "\"EUR\""),
                "Umsatz (ohne Soll/Haben-Kz);Soll/Haben-Kennzeichen;WKZ Umsatz;Konto;Gegenkonto (ohne BU-Schlüssel);BU-Schlüssel;Belegdatum;Belegfeld 1;Buchungstext"
            };
            lines.AddRange(rows);
            return lines;
        }

        private static string Row(float amount, float taxValue, IEnumerable<Tax> taxes, DateTime date, string document, string text)
        {
            var account = taxes?.FirstOrDefault(t => t.TaxValue == taxValue)?.Description ?? "";
            return string.Join(";", Math.Abs(amount).ToString("0.00", German), amount < 0 ? "\"H\"" : "\"S\"", "\"EUR\"", CashAccount,
                account, "", date.ToString("ddMM"), "\"" + document + "\"", "\"" + text + "\"");
        }
    }
}
