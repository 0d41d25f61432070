namespace IxnoNo
{
    /// <summary>
    /// A supplement (side dish) of a product or category (settings.tbl_supplements)
    /// </summary>
    public class ProductSupplement
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public int ProductId { get; set; }
        public int CategoryId { get; set; }
        public int ModeId { get; set; }
        public int SortId { get; set; }
        public bool Consisted { get; set; }
    }
}
