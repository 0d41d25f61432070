/*
 * Header row of one receipt: number, type, terminal, cancellation mark, start and end times as
 * strings, user, gross sum, customer details and a comment.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class ReceiptHeader : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string ReceiptId { get; set; }
    public int ReceiptNumber { get; set; }
    public string ReceiptType { get; set; }
    public string ReceiptName { get; set; }
    public string TerminalId { get; set; }
    public string CancellationMark { get; set; }
    /// <summary>
    /// Start and end times arrive as preformatted strings and are written to CSV unchanged.
    /// </summary>
    public string ReceiptStartDateString { get; set; }
    public string ReceiptEndDateString { get; set; }
    public string UserId { get; set; }
    public string UserName { get; set; }
    public float GrossSum { get; set; }
    public string CustomerName { get; set; }
    public string CustomerId { get; set; }
    public string CustomerType { get; set; }
    public string CustomerAddress { get; set; }
    public string CustomerZipCode { get; set; }
    public string CustomerCity { get; set; }
    public string CustomerCountry { get; set; }
    public string CustomerTurnoverTaxId { get; set; }
    /// <summary>
    /// Written as the last CSV column and escaped there, so it may hold semicolons, quotes or line
    /// breaks.
    /// </summary>
    public string ReceiptComment { get; set; }
}
