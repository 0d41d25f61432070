namespace IxnoNo
{
    /// <summary>
    /// A licence key with what it is issued for (the "LicenseVm" of the licence pages)
    /// </summary>
    public class KeyWrapper
    {
        public string Key { get; set; }
        public string Serial { get; set; }
        public string ClientId { get; set; }
        public string InvoiceId { get; set; }
        public string Moniker { get; set; }
        public string Version { get; set; }
        public bool Inactive { get; set; }
    }
}
