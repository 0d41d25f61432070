using IxnoNo.Utility;

namespace IxnoNo
{
    /// <summary>
    /// A sold product of a receipt (storage.tbl_paymentproducts)
    /// </summary>
    public class SoldProduct
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string Plu { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        public float Price { get; set; }
        public float AdditionsPrice { get; set; }
        public string Additions { get; set; }
        public string SupplementName { get; set; }
        public float Tax { get; set; }
        public int TaxId { get; set; }
        public bool StaticTax { get; set; }
        public float Discount { get; set; }
        public float CustomerDiscount { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public int Mode { get; set; }
        public long Date { get; set; }
        public string ReceiptNumber { get; set; }
        public string PaymentOrderNumber { get; set; }
        public string OrderIdName { get; set; }
        public bool Reversal { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string DeviceId { get; set; }
        public int IsProcessed { get; set; }
        public long ProcessedTime { get; set; }
        public bool ServerReadSuccessful { get; set; }

        public string ToCsv()
        {
            return ModelText.ToCsv(this);
        }
    }
}
