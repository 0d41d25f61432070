using System.Linq;

namespace DalraFen
{
    /// <summary>
    /// Eine Position der Transaktion (Insika-Item): Preise in Cent je MwSt-Platz (Index 0..5 = Container 1..6)
    /// </summary>
    public class InsikaHashItem
    {
        public long[] Prices { get; set; } = new long[6];
        public bool ThirdParty { get; set; }
        public bool DeliveryNote { get; set; }
        public bool DiscountOrSurcharge { get; set; }
        public bool Voucher { get; set; }
        public float QuantityOrNumber { get; set; } = 1;
        public string QuantityUnit { get; set; }
        public string CommercialDesignation { get; set; }

        public long GetSumPrice()
        {
            return Prices.Sum();
        }
    }
}
