/*
 * Sum per payment type within one drawer pull, written by its typed ToCsv as six
 * semicolon-separated fields.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class DrawerPullPaymentType : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string PaymentType { get; set; }
    public string PaymentName { get; set; }
    public float PaymentSum { get; set; }
}
