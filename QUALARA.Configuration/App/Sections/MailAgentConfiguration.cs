/*
 * Mail settings: an on/off flag for sending settlements by email, plus the server, port, addresses
 * and password. Defaults are applied on construction.
 */
namespace QUALARA.Configuration.App.Sections
{

    public class MailAgentConfiguration : IConfigurationSection
    {
        public MailAgentConfiguration()
        {
            SetDefault();
        }
        public bool SendSettlementOverEmail { get; set; }
        public string SmtpServer { get; set; }
        public ushort Port { get; set; }
        public string SendTo { get; set; }
        public string SendFrom { get; set; }
        public string Password { get; set; }

        public void SetDefault()
        {
            // Sending starts disabled, with port 587.
            SendSettlementOverEmail = false;
            SmtpServer = "smtp.gmail.com";
            Port = 587;
            SendTo = "***@gmail.com";
            SendFrom = "***@gmail.com";
            Password = "";
        }

        /// <summary>
        /// Copies every member, Password included, so both objects then hold the same string.
        /// </summary>
        public void Set(MailAgentConfiguration copy)
        {
            SendSettlementOverEmail = copy.SendSettlementOverEmail;
            SmtpServer = copy.SmtpServer;
            Port = copy.Port;
            SendTo = copy.SendTo;
            SendFrom = copy.SendFrom;
            Password = copy.Password;
        }
    }
}
