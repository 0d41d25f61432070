/*
 * Cellular modem settings (dial string, APN, login, provider selection mode and SIM PIN), set to
 * defaults on construction and copied member by member.
 */
namespace QUALARA.Configuration.App.Sections
{

    public class ModemConfiguration : IConfigurationSection
    {
        public enum ProviderModeType
        {
            MODEM_DISABLED,
            AUTOMATIC,
            MANUAL,
            MANUAL_AUTOMATIC
        }

        public ModemConfiguration()
        {
            SetDefault();
        }
        public string DialNumber { get; set; }
        public string APNName { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public ProviderModeType ProviderMode { get; set; }
        public string PreferredProvider { get; set; }
        public string SIMPin { get; set; }

        /// <summary>
        /// The mode defaults to MODEM_DISABLED. The credentials, preferred provider and PIN default
        /// to empty strings rather than null.
        /// </summary>
        public void SetDefault()
        {
            DialNumber = "*99#";
            APNName = "internet";
            UserName = "";
            UserPassword = "";
            ProviderMode = ProviderModeType.MODEM_DISABLED;
            PreferredProvider = "";
            SIMPin = "";
        }

        /// <summary>
        /// copy must not be null, and all seven members are taken over from it.
        /// </summary>
        public void Set(ModemConfiguration copy)
        {
            DialNumber = copy.DialNumber;
            APNName = copy.APNName;
            UserName = copy.UserName;
            UserPassword = copy.UserPassword;
            ProviderMode = copy.ProviderMode;
            PreferredProvider = copy.PreferredProvider;
            SIMPin = copy.SIMPin;
        }
    }

}
