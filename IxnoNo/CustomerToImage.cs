namespace IxnoNo
{
    /// <summary>
    /// An image of a customer (settings.tbl_customers_to_images)
    /// </summary>
    public class CustomerToImage
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public string ImageUrl { get; set; }
    }
}
