/*
 * Tax totals per tax id for a whole receipt, with no position id; its typed ToCsv writes eight
 * unescaped columns.
 */
namespace IxnoNo.Wrappers.Export.DsfinVk.Extensions
{
    public class ReceiptHeaderTax : IExportable
    {
        public string ClientId { get; set; }
        public string CreationDateString { get; set; }
        public int DrawerPullNumber { get; set; }
        public string ReceiptId { get; set; }
        public int TaxId { get; set; }
        public float GrossSum { get; set; }
        public float NettSum { get; set; }
        public float TaxSum { get; set; }
    }
}
