using System.Linq;
using IxnoNo.Utility;

namespace IxnoNo
{
    /// <summary>
    /// An open order line of a table (temp.tbl_temp)
    /// </summary>
    public class CompositeOrderItem : OrderItem
    {
        /// <summary>tpStatus of an open order line (the column's default)</summary>
        public const int StatusNormal = 1;
        /// <summary>tpStatus of an order line that went onto a receipt</summary>
        public const int StatusBon = 2;
        /// <summary>tpStatus of a deleted order line</summary>
        public const int StatusDelete = 3;

        public long Date { get; set; }
        public int TableId { get; set; }
        public string TableName { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string ItemIdName { get; set; }
        public string ProductKitchenName { get; set; }
        public string ProductAdditionsString { get; set; }
        public string CustomerNumber { get; set; }
        public float CustomerDiscount { get; set; }
        public bool IsDiscounted { get; set; }
        public bool IsReturned { get; set; }
        public int Status { get; set; }
        public int OrderPrint { get; set; }
        public int OrderTalonPrint { get; set; }
        public bool ServerReadSuccessful { get; set; }

        /// <summary>
        /// Price of the chosen additions of one product (additions marked "without" cost nothing)
        /// </summary>
        public float ProductAdditionsPrice =>
            ProductAdditionsList?.Where(a => a != null && !a.Without).Sum(a => a.Price) ?? 0f;

        /// <summary>
        /// Price of the whole line: (price + additions) times count; a discount is already taken off the price
        /// (ProductDiscount only records the amount)
        /// </summary>
        public float FullPrice => (ProductPrice + ProductAdditionsPrice) * ProductCount;

        public string ToCsv()
        {
            return ModelText.ToCsv(this);
        }

        public string ToXml()
        {
            return ModelText.ToXml(this);
        }
    }
}
