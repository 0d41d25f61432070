/*
 * One TSE record of a drawer pull: serial, signature algorithm, time format, data encoding, public
 * key and two certificates, keyed by client, creation date and pull number; ExportExtensions has
 * no typed ToCsv for it.
 */
using IxnoNo.Wrappers.Export.DsfinVk.Extensions;

namespace IxnoNo.Wrappers.Export.DsfinVk;

public class DataTse : IExportable
{
    public string ClientId { get; set; }
    public string CreationDateString { get; set; }
    public int DrawerPullNumber { get; set; }
    public int TseId { get; set; }
    public string TseSerial { get; set; }
    public string TseSignatureAlgorithm { get; set; }
    public string TseTimeFormat { get; set; }
    public string TseProcessDataEncoding { get; set; }
    public string TsePublicKey { get; set; }
    public string TseCertificate1 { get; set; }
    public string TseCertificate2 { get; set; }
}
