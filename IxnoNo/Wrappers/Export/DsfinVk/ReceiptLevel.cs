/*
 * Receipt-to-level record that does not implement IExportable, so none of ExportExtensions' ToCsv
 * overloads accept it.
 */
namespace IxnoNo.Wrappers.Export.DsfinVk;

public class ReceiptLevel
{
    public string ClientId { get; set; }
    public string DrawerPullDateString { get; set; }
    public int DrawerPullId { get; set; }
    public string ReceiptId { get; set; }
    public string LevelId { get; set; }
}
