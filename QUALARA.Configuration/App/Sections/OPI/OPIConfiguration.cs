/*
 * Holds the settings for the OPI connection: two TCP endpoints, login data, command editor
 * settings, a trace flag and a text encoding name. The constructor creates each nested section and
 * then calls SetDefault, which fills the sections and then overrides their ports and SSL flags.
 * Set copies another instance field by field into the sections this object already owns.
 */
using System.Collections.Generic;

namespace QUALARA.Configuration.App.Sections.OPI
{
    public class OPIConfiguration : IConfigurationSection
    {
        public OPIConfiguration()
        {
            TCPConfiguration = new TCPConfiguration();
            TCPDeviceConfiguration = new TCPConfiguration();
            OPILogInConfiguration = new OPILogInConfiguration();
            CommandEditorConfiguration = new CommandEditorConfiguration();
            // This call must come last because SetDefault calls into each nested object created
            // above. If it ran earlier, it would hit null references.
            SetDefault();
        }

        public TCPConfiguration TCPConfiguration { get; set; }
        public TCPConfiguration TCPDeviceConfiguration { get; set; }
        public OPILogInConfiguration OPILogInConfiguration { get; set; }
        public CommandEditorConfiguration CommandEditorConfiguration { get; set; }

        public bool IsTraceActive { get; set; }
        public string Encoding { get; set; }

        public List<string> GetSupportedEncodings()
        {
            List<string> encodings = new List<string>();
            encodings.Add("ISO-8859-1");
            encodings.Add("ISO-8859-2");
            encodings.Add("Windows-1252");
            encodings.Add("UTF-8");
            encodings.Add("CP437");

            return encodings;
        }

        public void SetDefault()
        {
            TCPConfiguration.SetDefault();
            TCPDeviceConfiguration.SetDefault();
            OPILogInConfiguration.SetDefault();
            CommandEditorConfiguration.SetDefaultOPI();
            // These overrides must follow the nested SetDefault calls, which would otherwise reset
            // them. The first endpoint gets 20003 with SSL, and the device endpoint gets 20006
            // without SSL.
            TCPConfiguration.IsSSL = true;
            TCPConfiguration.Port = 20003;
            TCPDeviceConfiguration.IsSSL = false;
            TCPDeviceConfiguration.Port = 20006;
         
            IsTraceActive = false;
            Encoding = "ISO-8859-1";
        }

        public void Set(OPIConfiguration copy)
        {
            TCPConfiguration.Set(copy.TCPConfiguration);
            TCPDeviceConfiguration.Set(copy.TCPDeviceConfiguration);
            OPILogInConfiguration.Set(copy.OPILogInConfiguration);
            CommandEditorConfiguration.Set(copy.CommandEditorConfiguration);
            IsTraceActive = copy.IsTraceActive;
            Encoding = copy.Encoding;
        }
    }
}
