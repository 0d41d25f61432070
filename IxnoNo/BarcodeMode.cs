namespace IxnoNo
{
    /// <summary>
    ///     Mode of the BarcodesGenerator class to work
    /// </summary>
    public enum BarcodeType
    {
        /// <summary>
        ///     Product barcode, with price encoded
        /// </summary>
        Price = 1,

        /// <summary>
        ///     Product barcode, with plu encoded
        /// </summary>
        Plu,

        /// <summary>
        ///     Product barcode, with weight encoded
        /// </summary>
        Weight
    }
}
