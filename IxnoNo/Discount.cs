namespace IxnoNo
{
    /// <summary>
    /// A discount that can be given on an order (settings.tbl_discount)
    /// </summary>
    public class Discount
    {
        public int DiscountId { get; set; }
        public string DiscountName { get; set; }
        public string DiscountCode { get; set; }
        public float DiscountValue { get; set; }
        public bool IsPercentualDiscount { get; set; }
        public bool OverrideMinimalPrice { get; set; }

        public override string ToString()
        {
            return DiscountName;
        }
    }
}
