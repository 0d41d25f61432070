namespace IxnoNo
{
    /// <summary>
    /// A tax rate of a receipt or report with the sums booked on it
    /// </summary>
    public class ReceiptTaxProducts
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public float TaxValue { get; set; }
        public int Country { get; set; }
        public float TotalBrutto { get; set; }
        public float TotalNetto { get; set; }
        public float TotalAbsoluteTax { get; set; }
    }
}
