/*
 * Network endpoint settings with flags for SSL, message framing and IsAsOverEcr, set to defaults
 * on construction and copied member by member.
 */
namespace QUALARA.Configuration.App.Sections
{

    public class HostConfiguration : IConfigurationSection
    {
        /// <summary>
        /// Defaults set here stay in place for any member a deserialized document leaves out.
        /// </summary>
        public HostConfiguration()
        {
            SetDefault();
        }
        public string IPAddress { get; set; }
        /// <summary>
        /// As a ushort, the port is limited to the range 0 to 65535.
        /// </summary>
        public ushort Port { get; set; }
        public bool IsSSL { get; set; }
        public bool IsMessageFraming { get; set; }
        public bool IsAsOverEcr { get; set; }

        public void SetDefault()
        {
            IPAddress = "192.168.1.157";
            Port = 2007;
            IsSSL = true;
            IsMessageFraming = false;
            IsAsOverEcr = false;
        }

        public void Set(HostConfiguration copy)
        {
            IPAddress = copy.IPAddress;
            Port = copy.Port;
            IsSSL = copy.IsSSL;
            IsMessageFraming = copy.IsMessageFraming;
            IsAsOverEcr = copy.IsAsOverEcr;
        }
    }

}
