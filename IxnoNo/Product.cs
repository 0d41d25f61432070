using System.Globalization;

namespace IxnoNo
{
    /// <summary>
    /// A product of the register (settings.tbl_products)
    /// </summary>
    public class Product
    {
        public int Id { get; set; }
        public string Plu { get; set; }
        public string Name { get; set; }
        public string KitchenName { get; set; }
        public float Price { get; set; }
        public float HappyHourPrice { get; set; }
        public int TaxId { get; set; }
        public float Tax { get; set; }
        public bool StaticTax { get; set; }
        public int CategoryId { get; set; }
        public string ProductColor { get; set; }
        public int SortId { get; set; }
        public bool WithSupplement { get; set; }
        public int ProductConsisted { get; set; }
        public float MaxDiscount { get; set; }
        public bool IsHoldingSet { get; set; }
        public bool HasVariablePrice { get; set; }

        /// <summary>
        /// A flat copy, used to sell a product with another price without touching the stored one
        /// </summary>
        public Product ShallowClone()
        {
            return (Product) MemberwiseClone();
        }

        public string ToCsv()
        {
            var s = Constants.CsvSeparater;
            return Id + s + Plu + s + Name + s + Price.ToString(CultureInfo.InvariantCulture) + s
                   + HappyHourPrice.ToString(CultureInfo.InvariantCulture) + s + TaxId + s
                   + Tax.ToString(CultureInfo.InvariantCulture) + s + CategoryId + s + ProductColor + s + SortId + s
                   + WithSupplement + s + ProductConsisted + s + MaxDiscount.ToString(CultureInfo.InvariantCulture) + s
                   + StaticTax + s + KitchenName + s + IsHoldingSet + s + HasVariablePrice + s;
        }
    }
}
