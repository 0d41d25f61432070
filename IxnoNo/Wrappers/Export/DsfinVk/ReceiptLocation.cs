/*
 * Ties a receipt to a level; here ReceiptLevel is a string property, not the ReceiptLevel class.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class ReceiptLocation : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string ReceiptId { get; set; }
    public string ReceiptLevel { get; set; }
}
