/*
 * Holds the ZVT log settings: four per-severity flags, a numeric LogLevel, options for sending the
 * log, and the IP address, port and token used for sending it. The constructor applies SetDefault,
 * and Set copies every value from another instance.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class LogConfiguration : IConfigurationSection
    {
        public LogConfiguration()
        {
            SetDefault();
        }

        public bool LogFatals { get; set; }
        public bool LogErrors { get; set; }
        public bool LogWarnings { get; set; }
        public bool LogDebugs { get; set; }

        public bool PermanentlySendLog { get; set; }
        public bool SendWholeLog { get; set; }
        public bool DeactivateLogSending { get; set; }
        public byte LogLevel { get; set; }
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public string ValidationToken { get; set; }

        /// <summary>
        /// The defaults log fatals and errors only, leave sending switched off, and set an empty
        /// address with port 5000. LogLevel 1 is set on its own and is not derived from the four
        /// flags here.
        /// </summary>
        public void SetDefault()
        {
            LogFatals = true;
            LogErrors = true;
            LogWarnings = false;
            LogDebugs = false;
            LogLevel = 1;
            PermanentlySendLog = false;
            SendWholeLog = false;
            DeactivateLogSending = true;
            IPAddress = "";
            Port = 5000;
            ValidationToken = "";
        }

        public void Set(LogConfiguration copy)
        {
            LogFatals = copy.LogFatals;
            LogErrors = copy.LogErrors;
            LogWarnings = copy.LogWarnings;
            LogDebugs = copy.LogDebugs;
            LogLevel = copy.LogLevel;
            PermanentlySendLog = copy.PermanentlySendLog;
            SendWholeLog = copy.SendWholeLog;
            DeactivateLogSending = copy.DeactivateLogSending;
            IPAddress = copy.IPAddress;
            Port = copy.Port;
            ValidationToken = copy.ValidationToken;
        }
    }
}
