using System.Collections.Generic;

namespace IxnoNo.Barcode
{
    /// <summary>
    /// Container for all information needed to create a barcode
    /// </summary>
    public class BarcodeBase
    {
        /// <summary>
        /// The height of the barcode
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// The width of the whole barcode
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// the type of the barcode to build
        /// </summary>
        public object BarcodeType { get; set; }

        /// <summary>
        /// the barcode labels
        /// </summary>
        public IEnumerable<BarcodeLabel> Labels { get; set; }
    }
}
