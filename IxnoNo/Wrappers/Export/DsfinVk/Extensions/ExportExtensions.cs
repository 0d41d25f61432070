/*
 * Turns export records into one semicolon-separated line each, without a line terminator. A
 * reflection-based ToCsv handles any IExportable, while typed overloads fix the column list for
 * specific record types; C# picks a typed overload when the argument's static type matches it and
 * the IExportable one otherwise. The reflective path escapes every value, the typed ones only
 * selected text fields. Numbers are appended via ToString, so they follow the current culture,
 * e.g. 2.5f becomes 2,5 under a German culture.
 */
using IxnoNo.Wrappers.Export.DsfinVk;
using System.Linq;

namespace IxnoNo.Wrappers.Export.DsfinVk.Extensions;

public static class ExportExtensions
{
    /// <summary>
    /// Folds over the runtime type's public properties: each value is turned into text, escaped and
    /// followed by a semicolon, then the final semicolon is cut off. A null value becomes an empty
    /// field, since concatenating a null string adds nothing. Example: values "A", null, 3 give
    /// "A;;3;" and then "A;;3". Column order is whatever GetProperties returns. A type with no
    /// public properties leaves s empty, and Substring(0, -1) then throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static string ToCsv(this IExportable toConvert)
    {
        string s = string.Empty;
        s = toConvert.GetType().GetProperties().Aggregate(s, (current, propertyInfo) => current + (EscapeCsvValue(propertyInfo.GetValue(toConvert)?.ToString()) + ";"));
        return s.Substring(0, s.Length - 1);
    }
    /// <summary>
    /// Returns null, and any value without ';', '"', CR or LF, unchanged; otherwise doubles every
    /// quote and wraps the result in quotes. Example: say "hi" becomes "say ""hi""" and a;b becomes
    /// "a;b".
    /// </summary>
    private static string EscapeCsvValue(string value)
    {
        if (value == null || value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0)
            return value;
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }
    /// <summary>
    /// Writes the 21 position columns in declaration order; only ProductName and CategoryName are
    /// escaped, and Price ends the line without a trailing separator.
    /// </summary>
    public static string ToCsv(this ReceiptPosition toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.PositionId + ";";
        s += toConvert.VoucherNumber + ";";
        s += EscapeCsvValue(toConvert.ProductName) + ";";
        s += toConvert.TerminalId + ";";
        s += toConvert.TransactionType + ";";
        s += toConvert.TransactionTypeName + ";";
        s += toConvert.InHouseMark + ";";
        s += toConvert.CancellationMark + ";";
        s += toConvert.AgencyId + ";";
        s += toConvert.ProductNumber + ";";
        s += toConvert.GtIn + ";";
        s += toConvert.CategoryId + ";";
        s += EscapeCsvValue(toConvert.CategoryName) + ";";
        s += toConvert.Count + ";";
        s += toConvert.Factor + ";";
        s += toConvert.Unit + ";";
        s += toConvert.Price;
        return s;
    }
    /// <summary>
    /// Nine columns: keys, position id, tax id and the gross, net and tax sums, all appended as-is
    /// without EscapeCsvValue.
    /// </summary>
    public static string ToCsv(this ReceiptTax toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.PositionId + ";";
        s += toConvert.TaxId + ";";
        s += toConvert.GrossSum + ";";
        s += toConvert.NettSum + ";";
        s += toConvert.TaxSum;
        return s;
    }
    /// <summary>
    /// Same layout as the ReceiptTax line with ProcessType inserted before TaxId, giving ten
    /// unescaped columns.
    /// </summary>
    public static string ToCsv(this ReceiptPriceBuilder toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.PositionId + ";";
        s += toConvert.ProcessType + ";";
        s += toConvert.TaxId + ";";
        s += toConvert.GrossSum + ";";
        s += toConvert.NettSum + ";";
        s += toConvert.TaxSum;
        return s;
    }
    /// <summary>
    /// Seventeen columns ending in the three base-price sums; ProductName and CategoryName are
    /// escaped, every other value goes in as its ToString text.
    /// </summary>
    public static string ToCsv(this AdditionalReceiptData toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.PositionId + ";";
        s += toConvert.ProductId + ";";
        s += toConvert.GtIn + ";";
        s += EscapeCsvValue(toConvert.ProductName) + ";";
        s += toConvert.CategoryId + ";";
        s += EscapeCsvValue(toConvert.CategoryName) + ";";
        s += toConvert.Count + ";";
        s += toConvert.Factor + ";";
        s += toConvert.Unit + ";";
        s += toConvert.TaxId + ";";
        s += toConvert.BasePriceGrossSum + ";";
        s += toConvert.BasePriceNettSum + ";";
        s += toConvert.BasePriceTaxSum;
        return s;
    }
    /// <summary>
    /// Twenty-three header columns; user name, customer name, address, city and the comment are
    /// escaped, while ReceiptName, the ids and the date strings are written as-is. The comment is
    /// the last column, so an escaped multi-line comment stays inside its quotes.
    /// </summary>
    public static string ToCsv(this ReceiptHeader toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.ReceiptNumber + ";";
        s += toConvert.ReceiptType + ";";
        s += toConvert.ReceiptName + ";";
        s += toConvert.TerminalId + ";";
        s += toConvert.CancellationMark + ";";
        s += toConvert.ReceiptStartDateString + ";";
        s += toConvert.ReceiptEndDateString + ";";
        s += toConvert.UserId + ";";
        s += EscapeCsvValue(toConvert.UserName) + ";";
        s += toConvert.GrossSum + ";";
        s += EscapeCsvValue(toConvert.CustomerName) + ";";
        s += toConvert.CustomerId + ";";
        s += toConvert.CustomerType + ";";
        s += EscapeCsvValue(toConvert.CustomerAddress) + ";";
        s += toConvert.CustomerZipCode + ";";
        s += EscapeCsvValue(toConvert.CustomerCity) + ";";
        s += toConvert.CustomerCountry + ";";
        s += toConvert.CustomerTurnoverTaxId + ";";
        s += EscapeCsvValue(toConvert.ReceiptComment);
        return s;
    }
    /// <summary>
    /// Receipt-level tax line with eight columns: the ReceiptTax layout without PositionId.
    /// </summary>
    public static string ToCsv(this ReceiptHeaderTax toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.TaxId + ";";
        s += toConvert.GrossSum + ";";
        s += toConvert.NettSum + ";";
        s += toConvert.TaxSum;
        return s;
    }
    /// <summary>
    /// Five columns; only ReceiptLevel is escaped, and it ends the line.
    /// </summary>
    public static string ToCsv(this ReceiptLocation toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += EscapeCsvValue(toConvert.ReceiptLevel);
        return s;
    }
    /// <summary>
    /// Nine payment columns with PaymentName and CurrencyCode unescaped; the two sums follow the
    /// current culture's decimal format.
    /// </summary>
    public static string ToCsv(this ReceiptPaymentTypes toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.PaymentType + ";";
        s += toConvert.PaymentName + ";";
        s += toConvert.CurrencyCode + ";";
        s += toConvert.ForeignCurrencySum + ";";
        s += toConvert.NationalCurrencySum;
        return s;
    }
    /// <summary>
    /// Thirteen columns in an order that differs from the class: TseId comes right after ReceiptId
    /// and before TransactionId. Signature, Exception and Data are appended as-is, and Data ends
    /// the line.
    /// </summary>
    public static string ToCsv(this TseTransaction toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.ReceiptId + ";";
        s += toConvert.TseId + ";";
        s += toConvert.TransactionId + ";";
        s += toConvert.TransactionStart + ";";
        s += toConvert.TransactionFinish + ";";
        s += toConvert.ProcessType + ";";
        s += toConvert.SignatureCounter + ";";
        s += toConvert.Signature + ";";
        s += toConvert.Exception + ";";
        s += toConvert.Data;
        return s;
    }
    /// <summary>
    /// Ten columns in declaration order, including AgencyId and TurnoverTaxId, which default to 1.
    /// </summary>
    public static string ToCsv(this DrawerPullType toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.PullType + ";";
        s += toConvert.PullName + ";";
        s += toConvert.AgencyId + ";";
        s += toConvert.TurnoverTaxId + ";";
        s += toConvert.GrossSum + ";";
        s += toConvert.NetSum + ";";
        s += toConvert.TaxSum;
        return s;
    }
    /// <summary>
    /// Six columns; PaymentSum ends the line.
    /// </summary>
    public static string ToCsv(this DrawerPullPaymentType toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.PaymentType + ";";
        s += toConvert.PaymentName + ";";
        s += toConvert.PaymentSum;
        return s;
    }
    /// <summary>
    /// Five columns; CurrencyName is not escaped and Sum ends the line.
    /// </summary>
    public static string ToCsv(this DrawerPullCurrency toConvert)
    {
        string s = string.Empty;
        s += toConvert.ClientId + ";";
        s += toConvert.CreationDateString + ";";
        s += toConvert.DrawerPullNumber + ";";
        s += toConvert.CurrencyName + ";";
        s += toConvert.Sum;
        return s;
    }
}
