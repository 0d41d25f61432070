namespace IxnoNo
{
    /// <summary>
    /// A miscellaneous product with a free price (settings.tbl_misc_products)
    /// </summary>
    public class MiscProduct
    {
        public int Id { get; set; }
        public string Plu { get; set; }
        public string Name { get; set; }
        public string KitchenName { get; set; }
        public string Color { get; set; }
        public float Price { get; set; }
        public float Tax { get; set; }
        public int TaxId { get; set; }
        public int SortId { get; set; }
    }
}
