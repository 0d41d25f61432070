/*
 * Serial-port settings (port name, speed, framing and receive timeout), with defaults and a
 * member-by-member copy.
 */
namespace QUALARA.Configuration.App.Sections
{

    public class ComConfiguration : IConfigurationSection
    {
        public enum ParityType
        {
            None,
            Odd,
            Even,
            Mark,
            Space
        }

        /// <summary>
        /// Calling SetDefault here means a deserialized instance keeps the default value of any
        /// element the XML leaves out.
        /// </summary>
        public ComConfiguration()
        {
            SetDefault();
        }
        public string SerialName { get; set; }
        public int DataRate { get; set; }
        public byte DataBits { get; set; }
        public ParityType Parity { get; set; }
        public byte StopBits { get; set; }
        public int ReceiveTimeoutMs { get; set; }

        /// <summary>
        /// Defaults are COM1 at 9600 baud, 8 data bits, no parity, 2 stop bits and a 10000 ms
        /// receive timeout.
        /// </summary>
        public void SetDefault()
        {
            SerialName = "COM1";
            DataRate = 9600;
            DataBits = 8;
            Parity = ParityType.None;
            StopBits = 2;
            ReceiveTimeoutMs = 10000;
        }

        /// <summary>
        /// copy must not be null.
        /// </summary>
        public void Set(ComConfiguration copy)
        {
            SerialName = copy.SerialName;
            DataRate = copy.DataRate;
            DataBits = copy.DataBits;
            Parity = copy.Parity;
            StopBits = copy.StopBits;
            ReceiveTimeoutMs = copy.ReceiveTimeoutMs;
        }
    }

}
