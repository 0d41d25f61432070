using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IxnoNo.Utility;

namespace IxnoNo
{
    /// <summary>
    /// A receipt: the paid order with its sold products and the sums per tax rate
    /// </summary>
    public class Receipt : PaidOrders
    {
        /// <summary>OrderMode of a take-away order (1 = in house)</summary>
        public const int OrderModeTakeAway = 2;

        public List<SoldProduct> ReceiptItems { get; set; } = new List<SoldProduct>();

        public List<ReceiptTaxProducts> TaxProducts { get; set; } = new List<ReceiptTaxProducts>();

        /// <summary>
        /// Sets the tax rates the receipt can book on (one per rate)
        /// </summary>
        public void SetBonTaxProductsList(List<ReceiptTaxProducts> taxProducts)
        {
            TaxProducts = new List<ReceiptTaxProducts>();
            if (taxProducts == null) return;
            foreach (var taxProduct in taxProducts.Where(t => t != null))
            {
                if (TaxProducts.All(t => t.TaxValue != taxProduct.TaxValue))
                    TaxProducts.Add(taxProduct);
            }
        }

        /// <summary>
        /// Books every item on its tax rate and sums the receipt, each line as the tills count it: price with its
        /// additions times count, less the customer's discount (percent) of the order. The additions go into the
        /// item's price, as the receipt's products are stored (productPrice = price + additions).
        /// An in-house order (not instant sale, not take-away) books the items without static tax
        /// on the in-house tax rate; all others keep the product's own rate.
        /// </summary>
        public void CalculateReceipt(bool isInstantSale, float defaultTaxValue)
        {
            var inHouse = !isInstantSale && OrderMode != OrderModeTakeAway;
            var customerFactor = 1f - CustomerDiscount / 100f;
            float summ = 0f;
            int count = 0;

            foreach (var taxProduct in TaxProducts)
            {
                taxProduct.TotalBrutto = 0f;
                taxProduct.TotalNetto = 0f;
                taxProduct.TotalAbsoluteTax = 0f;
            }

            foreach (var item in ReceiptItems ?? new List<SoldProduct>())
            {
                if (item == null) continue;
                if (inHouse && !item.StaticTax && defaultTaxValue > 0f)
                    item.Tax = defaultTaxValue;

                item.Price += item.AdditionsPrice;
                item.AdditionsPrice = 0f;
                var brutto = item.Price * item.Count * customerFactor;
                var tax = brutto / (100f + item.Tax) * item.Tax;

                var taxProduct = TaxProducts.FirstOrDefault(t => t.TaxValue == item.Tax);
                if (taxProduct == null)
                {
                    taxProduct = new ReceiptTaxProducts { TaxValue = item.Tax, Name = item.Tax.ToString(CultureInfo.InvariantCulture) };
                    TaxProducts.Add(taxProduct);
                }

                taxProduct.TotalBrutto += brutto;
                taxProduct.TotalAbsoluteTax += tax;
                taxProduct.TotalNetto += brutto - tax;
                summ += brutto;
                count += item.Count;
            }

            Summ = summ;
            ProductCount = count;
        }
    }
}
