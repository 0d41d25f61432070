/*
 * Holds the single logging settings object: file name, per-severity switches, a numeric level,
 * output targets, a file size limit and a count of old files. getInstance creates it with defaults
 * under a lock. The base class's Load then copies saved values into that same instance through
 * Set.
 */
using System.IO;

namespace QUALARA.Configuration.Log
{
    public class LogConfig : AbstractConfig
    {
        private static LogConfig _instance = null;

        /// <summary>
        /// Guards the creation of the instance, so concurrent first calls to getInstance share one
        /// object.
        /// </summary>
        private static object _syncRoot = new object();

        public static LogConfig getInstance()
        {
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new LogConfig();
                }
                return _instance;
            }
        }

        public override Stream GetConfigStream()
        {
            return configStream;
        }

        public string LogFileName { set; get; }
        public bool LogFatals { set; get; }
        public bool LogErrors { set; get; }
        public bool LogWarnings { set; get; }
        public bool LogDebugs { set; get; }
        public int LogLevel { set; get; }
        public bool LogToFile { set; get; }
        public bool LogToConsole { set; get; }
        public int MaxLogFileSieKb { set; get; }
        public int OldLogFilesCount { set; get; }

        /// <summary>
        /// With no access modifier this constructor is private, so outside code must go through
        /// getInstance.
        /// </summary>
        LogConfig()
        {
            SetDefault();
        }

        /// <summary>
        /// Fatals and errors are on, warnings and debug are off, the level is 1, output goes to
        /// file only, the size limit is 5120 KB and OldLogFilesCount is 1.
        /// </summary>
        public override void SetDefault()
        {
            LogFileName = "DebugLog.log";
            LogFatals = true;
            LogErrors = true;
            LogWarnings = false;
            LogDebugs = false;
            LogLevel = 1;
            LogToFile = true;
            LogToConsole = false;
            MaxLogFileSieKb = 5120;
            OldLogFilesCount = 1;
        }

        /// <summary>
        /// An argument that is not a LogConfig makes cfg null, so the next line throws and Load
        /// catches it.
        /// </summary>
        protected override void Set(AbstractConfig config)
        {
            var cfg = config as LogConfig;
            LogFileName = cfg.LogFileName;
            LogFatals = cfg.LogFatals;
            LogErrors = cfg.LogErrors;
            LogWarnings = cfg.LogWarnings;
            LogDebugs = cfg.LogDebugs;
            LogLevel = cfg.LogLevel;
            LogToFile = cfg.LogToFile;
            LogToConsole = cfg.LogToConsole;
            MaxLogFileSieKb = cfg.MaxLogFileSieKb;
            OldLogFilesCount = cfg.OldLogFilesCount;
        }


    }
}
