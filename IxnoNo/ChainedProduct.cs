namespace IxnoNo
{
    /// <summary>
    /// A product that is sold together with a master product (settings.tbl_product_chain)
    /// </summary>
    public class ChainedProduct
    {
        public int Id { get; set; }
        public int MasterId { get; set; }
        public int ChainId { get; set; }
    }
}
