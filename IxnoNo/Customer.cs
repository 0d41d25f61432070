namespace IxnoNo
{
    /// <summary>
    /// A customer (settings.tbl_customers)
    /// </summary>
    public class Customer
    {
        public int CustomerId { get; set; }
        public string CustomerNumber { get; set; }
        public string CustomerName { get; set; }
        public string CustomerCompany { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerZip { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerCard { get; set; }
        public string CustomerComment { get; set; }
        public string CustomerImageUrl { get; set; }
        public float CustomerDiscount { get; set; }
        public long CustomerBirthday { get; set; }
        public long CustomerCreationDate { get; set; }
    }
}
