namespace IxnoNo.Barcode
{
    /// <summary>
    /// Defines type of the <see cref="BarcodeLabel"/>
    /// </summary>
    public enum BarcodeLabelType
    {
        /// <summary>
        /// Represents the <see cref="BarcodeLabel"/> containing product name.
        /// </summary>
        ProductName,

        /// <summary>
        /// Represents the <see cref="BarcodeLabel"/> containing product price.
        /// </summary>
        ProductPrice,

        /// <summary>
        /// Represents the <see cref="BarcodeLabel"/> containing category name.
        /// </summary>
        CategoryName,
    }
}
