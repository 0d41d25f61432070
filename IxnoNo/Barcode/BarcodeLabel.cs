using System.Drawing;

namespace IxnoNo.Barcode
{
    /// <summary>
    ///     Represents a single barcode label
    /// </summary>
    public abstract class BarcodeLabel
    {
        /// <summary>
        /// Gets or sets the position of the <see cref="BarcodeLabel"/>.
        /// </summary>
        public Point Position { get; set; }

        /// <summary>
        ///     Height of the label
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        ///     Width of the label
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the caption of the <see cref="BarcodeLabel"/>.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        ///     Size of the caption
        /// </summary>
        public int FontSize { get; set; }

        /// <summary>
        /// Gets or sets if the <see cref="BarcodeLabel"/> should be drawn vertically.
        /// </summary>
        public bool Vertical { get; set; }

        /// <summary>
        /// Gets or sets the type of the <see cref="BarcodeLabel"/>.
        /// </summary>
        public BarcodeLabelType Type { get; set; }

    }
}
