using System;
using System.Globalization;
using IxnoNo.Utility;

namespace IxnoNo
{
    /// <summary>
    /// A paid order, the head of a receipt (storage.tbl_paymentreceipts)
    /// </summary>
    public class PaidOrders
    {
        public const string PaymentModeCasch = "Cash";
        public const string PaymentModeEcCard = "EC CARD";

        public int Id { get; set; }
        public string ReceiptNumber { get; set; }
        public string PaymentOrdersNumber { get; set; }
        public long Date { get; set; }
        public float Summ { get; set; }
        public float MoneyGiven { get; set; }
        public float ReturnMoney { get; set; }
        public float TippingMoney { get; set; }
        public float DiscountSum { get; set; }
        public float InputMoney { get; set; }
        public float OutputMoney { get; set; }
        /// <summary>Cash, until the bill is paid otherwise</summary>
        public string PaymentMode { get; set; } = PaymentModeCasch;
        public int OrderMode { get; set; }
        public bool Paid { get; set; }
        public bool IsReversal { get; set; }
        public int PersonnelId { get; set; }
        public string PersonnelName { get; set; }
        public int LevelDetailId { get; set; }
        public string LevelDetailText { get; set; }
        public int ProductCount { get; set; }
        public string CustomerNumber { get; set; } = "0";
        public string CustomerText { get; set; }
        public float CustomerDiscount { get; set; }
        public string ShippingAdress { get; set; }
        public string Comment { get; set; }
        public string DeviceId { get; set; }
        public string ReceiptsSignature { get; set; }
        public bool ServerReadSuccessful { get; set; }
        public string TransactionData { get; set; }
        public string SecureElementSerial { get; set; }
        public string SecureElementClient { get; set; }
        public int SecureElementCounter { get; set; }
        public int SecureElementSequence { get; set; }
        public long SecureElementLogTime { get; set; }
        public long SecureElementStartTime { get; set; }
        public long SecureElementEndTime { get; set; }
        public string SecureElementAlgorithm { get; set; }
        public string SecureElementPublicKey { get; set; }

        /// <summary>
        /// The receipt date as local time (yyyy-MM-ddTHH:mm:ss)
        /// </summary>
        public string StringDate =>
            DateUtility.FromMillisecondEpoch(default(DateTime), Date).ToString("s", CultureInfo.InvariantCulture);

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
