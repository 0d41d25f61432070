/*
 * Groups KdsOrder entries under one level detail with its name, receipt id and last order date;
 * KdsOrderRow adds the level name and last order date to a single order.
 */
using IxnoNo;

namespace PrisaLor.Model
{
    public class KdsLevelDetail
    {
        public string LevelName { get; set; }
        public string LevelDetailText { get; set; }
        public string LevelDetailName { get; set; }
        public int LevelDetailId { get; set; }
        public string ReceiptId { get; set; } = string.Empty;
        public KdsOrder[] Orders { get; set; }
        public string LastOrderDate { get; set; }
    }

    public class KdsOrderRow : KdsOrder
    {
        public string LevelName { get; set; }
        public string LastOrderDate { get; set; }
    }
}
