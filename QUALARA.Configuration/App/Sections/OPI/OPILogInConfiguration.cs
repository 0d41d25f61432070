namespace QUALARA.Configuration.App.Sections.OPI
{
    /// <summary>
    /// The constructor applies the defaults, so a new instance is ready to use.
    /// </summary>
    public class OPILogInConfiguration : IConfigurationSection
    {
        public OPILogInConfiguration()
        {
            SetDefault();
        }

        /// <summary>
        /// ClerkID of the POS clerk to be transmitted in OPI transactions
        /// </summary>
        public int ClerkID { get; set; }

        /// <summary>
        /// Receipt witdh
        /// </summary>
        public int ReceiptWidth { get; set; }

        /// <summary>
        /// language of POS device [DE, EN]
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Flag to allow device commands over the POS channel
        /// </summary>
        public bool DeviceCallbackOverPosChannel { get; set; }

        public void SetDefault()
        {
            ClerkID = 1234;
            ReceiptWidth = 32;
            DeviceCallbackOverPosChannel = false;
            // The summary lists DE and EN as the values for Language.
            Language = "DE";
        }

        /// <summary>
        /// Copies every field, so copy must be non-null.
        /// </summary>
        public void Set(OPILogInConfiguration copy)
        {
            ClerkID = copy.ClerkID;
            ReceiptWidth = copy.ReceiptWidth;
            DeviceCallbackOverPosChannel = copy.DeviceCallbackOverPosChannel;
            Language = copy.Language;
        }
    }
}
