namespace IxnoNo
{
    /// <summary>
    /// The access to a payment device (settings.tbl_payment_devices)
    /// </summary>
    public class PaymentDeviceUser
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string DeviceUserName { get; set; }
        public string DevicePassword { get; set; }
    }
}
