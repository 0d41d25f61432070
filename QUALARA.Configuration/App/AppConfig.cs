/*
 * Holds the single application-wide settings object: the active protocol, the UI language, two log
 * buffer sizes and one section object per protocol and per UI. getInstance creates it under a lock
 * with defaults applied, and the base class's Load later copies saved values into that same
 * instance through Set. The GetActive and SetActive helpers route connection settings to whichever
 * protocol is current, returning null or TCP where that protocol has no matching section.
 */
using System.IO;
using QUALARA.Configuration.App.Sections;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.Configuration.App.Sections.OPI;
using QUALARA.Configuration.App.Sections.ZVT;

namespace QUALARA.Configuration.App
{
    public class AppConfig : AbstractConfig
    {
        public enum Protocol
        {
            ZVT,
            OPI,
            MDB
        }

        public enum LanguageType
        {
            English,
            Deutsch
        }

        public enum Connection
        {
            TCP,
            COM
        }

        /// <summary>
        /// Created lazily by getInstance, and shared by every caller.
        /// </summary>
        private static AppConfig _instance = null;
        private static object _syncRoot = new object();

        public Protocol CurrentProtocol { get; set; }
        public LanguageType Language { get; set; }
        public int TransportLayerMaxLogBufferSize { get; set; }
        public int TLVMaxLogBufferSize { get; set; }

        public ZVTConfiguration ZVTConfiguration { get; set; }

        public OPIConfiguration OPIConfiguration { get; set; }

        public MDBConfiguration MDBConfiguration { get; set; }

        public WinUIConfiguration WinUIConfiguration { get; set; }
        public MobileUIConfiguration MobileUIConfiguration { get; set; }

        /// <summary>
        /// Only ZVT has a serial-port section here, so OPI and MDB yield null and callers must
        /// check for it.
        /// </summary>
        public ComConfiguration GetActiveComConfiguration()
        {
            if (CurrentProtocol == Protocol.ZVT)
            {
                return ZVTConfiguration.ComConfiguration;
            }
            return null;
        }

        /// <summary>
        /// ZVT and OPI carry TCP settings, and MDB yields null.
        /// </summary>
        public TCPConfiguration GetActiveTCPConfiguration()
        {
            if (CurrentProtocol == Protocol.ZVT)
            {
                return ZVTConfiguration.TCPConfiguration;
            }

            if (CurrentProtocol == Protocol.OPI)
            {
                return OPIConfiguration.TCPConfiguration;
            }
            return null;
        }

        /// <summary>
        /// Ignored unless ZVT is current, since only that section stores a connection choice.
        /// </summary>
        public void SetActiveConnection(Connection connection)
        {
            if (CurrentProtocol == Protocol.ZVT)
            {
                ZVTConfiguration.ActiveConnection = connection;
            }
        }

        /// <summary>
        /// Non-ZVT protocols always report TCP.
        /// </summary>
        public Connection GetActiveConnection()
        {
            if (CurrentProtocol == Protocol.ZVT)
            {
                return ZVTConfiguration.ActiveConnection;
            }
            return Connection.TCP;
        }

        /// <summary>
        /// The sections are created before SetDefault because SetDefault calls into each of them,
        /// and reversing the order would throw NullReferenceException.
        /// </summary>
        private AppConfig()
        {
            ZVTConfiguration = new ZVTConfiguration();
            OPIConfiguration = new OPIConfiguration();
            MDBConfiguration = new MDBConfiguration();

            WinUIConfiguration = new WinUIConfiguration();
            MobileUIConfiguration = new MobileUIConfiguration();
            SetDefault();
        }

        public static AppConfig getInstance()
        {
            // The lock makes the null check and the construction atomic, so concurrent first
            // callers get the same instance.
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new AppConfig();
                }
                return _instance;
            }
        }

        public override void SetDefault()
        {
            CurrentProtocol = Protocol.ZVT;
            Language = LanguageType.Deutsch;
            TransportLayerMaxLogBufferSize = 512;
            TLVMaxLogBufferSize = 128;
            ZVTConfiguration.SetDefault();
            OPIConfiguration.SetDefault();
            MDBConfiguration.SetDefault();
            WinUIConfiguration.SetDefault();
            MobileUIConfiguration.SetDefault();
        }

        /// <summary>
        /// cfg is null when config is not an AppConfig, and the first read then throws, which Load
        /// catches before it falls back. The sections are copied into the existing section objects
        /// instead of being swapped.
        /// </summary>
        protected override void Set(AbstractConfig config)
        {
            var cfg = config as AppConfig;
            CurrentProtocol = cfg.CurrentProtocol;
            Language = cfg.Language;
            TransportLayerMaxLogBufferSize = cfg.TransportLayerMaxLogBufferSize;
            TLVMaxLogBufferSize = cfg.TLVMaxLogBufferSize;
            ZVTConfiguration.Set(cfg.ZVTConfiguration);
            OPIConfiguration.Set(cfg.OPIConfiguration);
            MDBConfiguration.Set(cfg.MDBConfiguration);
            WinUIConfiguration.Set(cfg.WinUIConfiguration);
            MobileUIConfiguration.Set(cfg.MobileUIConfiguration);

        }

        public override Stream GetConfigStream()
        {
            return configStream;
        }
    }
}
