/*
 * Holds the data for one VAT entry of a client and draw pull, as IExportable.
 */
namespace IxnoNo.Wrappers.Export.DsfinVk.Extensions
{
    public class VatCSVObject : IExportable
    {
        public string ClientId { get; set; }
        public string DrawPullDate { get; set; }
        public int DrawPullNumber { get; set; }
        public string TaxKey { get; set; }
        /// <summary>
        /// Stored as float, so decimal values may be held inexactly.
        /// </summary>
        public float TaxValue { get; set; }
        public string TaxNameDescription { get; set; }
    }
}
