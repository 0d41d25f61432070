/*
 * Flat product record for export: id, name, EAN, PLU, a regular price and a second price named
 * HappyPrice as floats, and the category name.
 */
namespace IxnoNo.Wrappers.Export.BlitzConnect
{
    public class TransferableProduct
    {
        public int Id { get; set; }
        public string PName { get; set; }
        public string PEan { get; set; }
        public string PPlu { get; set; }
        public float PPrice { get; set; }
        public float HappyPrice { get; set; }
        public string CatName { get; set; }
    }
}
