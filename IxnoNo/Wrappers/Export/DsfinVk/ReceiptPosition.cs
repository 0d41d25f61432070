/*
 * One line item of a receipt: product, category, quantity, unit and price, plus receipt keys and
 * transaction marks, with the ids held as strings.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class ReceiptPosition : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string ReceiptId { get; set; }
    public string PositionId { get; set; }
    public string VoucherNumber { get; set; }
    public string ProductName { get; set; }
    public string TerminalId { get; set; }
    public string TransactionType { get; set; }
    public string TransactionTypeName { get; set; }
    public string InHouseMark { get; set; }
    public string CancellationMark { get; set; }
    /// <summary>
    /// Unlike in DrawerPullType, AgencyId has no default here and exports 0 when unset.
    /// </summary>
    public int AgencyId { get; set; }
    public string ProductNumber { get; set; }
    public string GtIn { get; set; }
    public string CategoryId { get; set; }
    public string CategoryName { get; set; }
    /// <summary>
    /// Count, Factor and Price are floats, so CSV output uses float precision and the current
    /// culture's decimal separator.
    /// </summary>
    public float Count { get; set; }
    public float Factor { get; set; }
    public string Unit { get; set; }
    public float Price { get; set; }
}
