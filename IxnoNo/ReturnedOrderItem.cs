namespace IxnoNo
{
    /// <summary>
    /// An order line that was cancelled (storage.tbl_returned_order_items)
    /// </summary>
    public class ReturnedOrderItem
    {
        public int Id { get; set; }
        public string ItemIdName { get; set; }
        public long Date { get; set; }
        public int ProductId { get; set; }
        public string ProductPlu { get; set; }
        public string ProductName { get; set; }
        public int ProductCount { get; set; }
        public float ProductPrice { get; set; }
        public float ProductTax { get; set; }
        public float ProductDiscount { get; set; }
        public int ProductCategorieId { get; set; }
        public string ProductAdditions { get; set; }
        public string ProductSupplementName { get; set; }
        public bool IsDiscounted { get; set; }
        public bool IsHappyHour { get; set; }
        public bool IsInstantReversal { get; set; }
        public int LevelDetailId { get; set; }
        public string LevelDetailName { get; set; }
        public int Seat { get; set; }
        public int Course { get; set; }
        public string Comment { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public long ReversalDate { get; set; }
        public string ReversalComment { get; set; }
        public int ReversalUserId { get; set; }
        public string ReversalUserName { get; set; }
    }
}
