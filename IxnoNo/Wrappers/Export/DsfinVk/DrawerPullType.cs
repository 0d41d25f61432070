/*
 * Gross, net and tax sums of one pull type within a drawer pull.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class DrawerPullType : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public string PullType { get; set; }
    public string PullName { get; set; }
    /// <summary>
    /// AgencyId and TurnoverTaxId default to 1, so records that never set them still export 1 in
    /// those columns.
    /// </summary>
    public int AgencyId { get; set; } = 1;
    public int TurnoverTaxId { get; set; } = 1;
    public float GrossSum { get; set; }
    public float NetSum { get; set; }
    public float TaxSum { get; set; }
}
