/*
 * Payment of one receipt in a given currency, with the amount as floats in both foreign and
 * national currency; its typed ToCsv writes nine columns.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class ReceiptPaymentTypes : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string ReceiptId { get; set; }
    public string PaymentType { get; set; }
    public string PaymentName { get; set; }
    public string CurrencyCode { get; set; }
    public float ForeignCurrencySum { get; set; }
    public float NationalCurrencySum { get; set; }
}
