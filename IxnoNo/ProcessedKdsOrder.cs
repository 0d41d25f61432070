namespace IxnoNo
{
    /// <summary>
    /// An order line the kitchen display marked as done (temp.kds_processed)
    /// </summary>
    public class ProcessedKdsOrder
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public int ProductCount { get; set; }
        public float ProductPrice { get; set; }
        public string[] Additions { get; set; }
        public string Supplement { get; set; }
        public int LevelDetailId { get; set; }
        public string LevelDetailName { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public long TimeAdded { get; set; }
        public long TimeProcessed { get; set; }
    }
}
