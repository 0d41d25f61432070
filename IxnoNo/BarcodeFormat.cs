using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IxnoNo
{
    /// <summary>
    /// A format of scale/price barcodes: prefix, length and the fields in it (settings.tbl_barcodeformat)
    /// </summary>
    public class BarcodeFormat
    {
        /// <summary>BarcodeFormatFieldTyp of the field that holds the price in cent</summary>
        public const int FieldTypePrice = 1;

        public int Id { get; set; }
        public string BarcodeFormatName { get; set; }
        public string BarcodeFormatPrefix { get; set; }
        public int BarcodeFormatLength { get; set; }
        public float BarcodeFormatTax { get; set; }
        public int BarcodeFormatTaxId { get; set; }
        public List<BarcodeFormatField> BarcodeFormatFieldsList { get; set; } = new List<BarcodeFormatField>();

        /// <summary>
        /// Reads the price out of a scanned code: the digits of the price field (1-based start/stop) in cent
        /// </summary>
        public float GetBarcodeFormatPrice(string scannedCode)
        {
            var field = BarcodeFormatFieldsList?.FirstOrDefault(f => f.BarcodeFormatFieldTyp == FieldTypePrice);
            if (field == null || string.IsNullOrEmpty(scannedCode)) return 0f;
            var start = field.BarcodeFormatFieldStart - 1;
            var length = field.BarcodeFormatFieldStop - field.BarcodeFormatFieldStart + 1;
            if (start < 0 || length <= 0 || start + length > scannedCode.Length) return 0f;
            return int.TryParse(scannedCode.Substring(start, length), NumberStyles.None, CultureInfo.InvariantCulture, out var cent)
                ? cent / 100f
                : 0f;
        }
    }
}
