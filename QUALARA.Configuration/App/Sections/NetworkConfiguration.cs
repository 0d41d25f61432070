/*
 * Holds the network interface choice and the IP settings, kept as strings with no parsing or
 * validation here. The defaults are Ethernet with DHCP on. The constructor runs SetDefault, and
 * Set copies all six properties from another instance.
 */
namespace QUALARA.Configuration.App.Sections
{
    public class NetworkConfiguration : IConfigurationSection
    {
        /// <summary>
        /// No explicit values are given, so Ethernet is 0, IPoverUSB 1 and Cellular 2.
        /// </summary>
        public enum NetworkIntreface
        {
            Ethernet,
            IPoverUSB,
            Cellular
        }

        public NetworkConfiguration()
        {
            SetDefault();
        }

        public NetworkIntreface Interface { get; set; }
        public string IPAddress { get; set; }
        public string Mask { get; set; }
        public string Gateway { get; set; }
        public string DNS { get; set; }
        public bool DHCP { get; set; }


        public void SetDefault()
        {
            Interface = NetworkIntreface.Ethernet;
            IPAddress = "192.168.12.52";
            Mask = "255.255.255.0";
            Gateway = "192.168.12.10";
            DNS = "192.168.1.45";
            DHCP = true;
        }

        public void Set(NetworkConfiguration copy)
        {
            Interface = copy.Interface;
            IPAddress = copy.IPAddress;
            Mask = copy.Mask;
            Gateway = copy.Gateway;
            DNS = copy.DNS;
            DHCP = copy.DHCP;
        }
    }
}
