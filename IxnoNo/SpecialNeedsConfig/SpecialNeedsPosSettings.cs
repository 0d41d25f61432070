namespace IxnoNo.SpecialNeedsConfig
{
    /// <summary>
    /// The settings of the simplified till for users with special needs (HANDICAPPED_* keys and the mirrored Config values)
    /// </summary>
    public class SpecialNeedsPosSettings
    {
        public string BackgroundColor { get; set; }
        public string BackgroundImagePath { get; set; }
        public string Currency { get; set; }
        public string DepositsCaption { get; set; }
        public bool DisableBusinessReceiptButton { get; set; }
        public bool DisableCardPaymentButton { get; set; }
        public bool DisableCashDrawerButton { get; set; }
        public bool AlwaysPrintShipmentReceipt { get; set; }
        public bool DisableCustomerButton { get; set; }
        public bool DisableDeliveryAddressField { get; set; }
        public bool DisableDepositButton { get; set; }
        public bool DisableDepositsAndEmptiesButton { get; set; }
        public bool DisableDiscountButton { get; set; }
        public bool DisableDrawerPullButton { get; set; }
        public bool DisableExitButton { get; set; }
        public bool DisableLogoutReceipt { get; set; }
        public bool DisableParkingButton { get; set; }
        public bool DisablePasswordHint { get; set; }
        public bool DisableReceiptButton { get; set; }
        public bool DisableReceiptCancelButton { get; set; }
        public bool DisableReceiptPrinting { get; set; }
        public bool DisableReprintReceiptButton { get; set; }
        public bool DisableSnippetButton { get; set; }
        public bool DisableSplitButton { get; set; }
        public bool DisableTakeAwayReceiptButton { get; set; }
        public bool DisableUserPullButton { get; set; }
        public bool DisplayLowStockWarning { get; set; }
        public string DrawerPullEmailAddress { get; set; }
        public string EmptiesCaption { get; set; }
        public bool EnableSleepAfterReceipt { get; set; }
        public string FakeDeviceId { get; set; }
        public int FakeReceiptNumber { get; set; }
        public bool ForceInHouse { get; set; }
        public bool LogoutAfterReceipt { get; set; }
        public int LowStockWarningAmount { get; set; }
        public string MiscProductsCaption { get; set; }
        public bool PrintReceiptNumberAsBarcode { get; set; }
        public bool PrintReceiptTwice { get; set; }
        public bool PrintSnippetsWithoutReceipt { get; set; }
        public bool ReprintReceiptOnCardPayment { get; set; }
        public bool SellInHouse { get; set; }
        public bool SendDrawerPullEmail { get; set; }
        public int SleepSecondsAfterReceipt { get; set; }
        public float StartingMoney { get; set; }
    }
}
