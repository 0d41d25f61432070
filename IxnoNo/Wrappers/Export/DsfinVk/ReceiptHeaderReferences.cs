/*
 * Holds a receipt's reference fields: type, name, date, register id, drawer pull id and referenced
 * process id; without a typed overload, the reflective ToCsv escapes every value.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class ReceiptHeaderReferences : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string ReceiptId { get; set; }
    public string ProcessId { get; set; }
    public string ReferenceType { get; set; }
    public string ReferenceName { get; set; }
    public string ReferenceDate { get; set; }
    public string ReferenceRegisterId { get; set; }
    public int DrawerPullId { get; set; }
    public string ReferenceProcessId { get; set; }
}
