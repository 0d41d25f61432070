/*
 * Plain data record for one ordered product line: waiter, product name, price and count, its level
 * detail and receipt, supplement and additions, paid flag, comment and two date fields.
 */
namespace PrisaLor.Model
{
    public class KdsOrder
    {
        public string OrderDate { get; set; }
        public string WaiterName { get; set; }
        public string ProductName { get; set; }
        public double ProductPrice { get; set; }
        public int ProductCount { get; set; }
        public string LevelDetailName { get; set; }
        public int LevelDetailId { get; set; }
        public int OrderId { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string ReceiptId { get; set; } = string.Empty;
        public string Supplement { get; set; }
        public string[] Additions { get; set; }
        public bool Paid { get; set; }
        public string Comment { get; set; }
        public long Date { get; set; }
    }
}
