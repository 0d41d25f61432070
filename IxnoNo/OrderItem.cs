using System.Collections.ObjectModel;

namespace IxnoNo
{
    /// <summary>
    /// An order line before it is stored as CompositeOrderItem
    /// </summary>
    public class OrderItem
    {
        public int Id { get; set; }
        public string OrderIdName { get; set; }
        public string Plu { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public int ProductCount { get; set; }
        public float ProductPrice { get; set; }
        public float ProductTax { get; set; }
        public float ProductDiscount { get; set; }
        public float MaxProductDiscount { get; set; }
        public bool StaticTax { get; set; }
        public bool IsHappyHour { get; set; }
        public int IsProcessed { get; set; }
        public int PlaceNumber { get; set; }
        public int CourseNumber { get; set; }
        public string Comment { get; set; }
        public bool IsSaldo { get; set; }
        public string ProductSupplementName { get; set; }
        public int CategoryId { get; set; }
        public int CategoryMode { get; set; }
        public ObservableCollection<ProductAddition> ProductAdditionsList { get; set; } = new ObservableCollection<ProductAddition>();
    }
}
