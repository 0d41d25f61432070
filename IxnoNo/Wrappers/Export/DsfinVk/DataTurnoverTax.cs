/*
 * Maps a turnover-tax id to a float value and a description for one drawer pull; ExportExtensions
 * writes it only through its reflection-based ToCsv.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class DataTurnoverTax : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public int TurnoverTaxId { get; set; }
    public float TurnoverTaxValue { get; set; }
    public string TurnoverTaxDescription { get; set; }
}
