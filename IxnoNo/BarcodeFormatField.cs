namespace IxnoNo
{
    /// <summary>
    /// A field (digit range) of a barcode format (settings.tbl_barcodeformatfields)
    /// </summary>
    public class BarcodeFormatField
    {
        public int Id { get; set; }
        public int BarcodeFormatId { get; set; }
        public int BarcodeFormatFieldTyp { get; set; }
        public int BarcodeFormatFieldStart { get; set; }
        public int BarcodeFormatFieldStop { get; set; }
    }
}
