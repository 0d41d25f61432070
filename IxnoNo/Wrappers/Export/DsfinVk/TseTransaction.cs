/*
 * One TSE transaction of a receipt: start and finish as strings, process type, signature counter,
 * signature, exception text and data.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class TseTransaction : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string ReceiptId { get; set; }
    public int TransactionId { get; set; }
    public string TransactionStart { get; set; }
    public string TransactionFinish { get; set; }
    public string ProcessType { get; set; }
    /// <summary>
    /// TseId defaults to 1 and is written as the fifth CSV column, ahead of TransactionId.
    /// </summary>
    public int TseId { get; set; } = 1;
    public int SignatureCounter { get; set; }
    public string Signature { get; set; }
    public string Exception { get; set; }
    public string Data { get; set; }
}
