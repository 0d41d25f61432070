/*
 * Per-currency sum of one drawer pull; its typed ToCsv writes the five properties in declaration
 * order.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class DrawerPullCurrency : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string CurrencyName { get; set; }
    public float Sum { get; set; }
}
