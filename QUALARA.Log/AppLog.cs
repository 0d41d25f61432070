using System;
using System.Resources;
using System.Diagnostics;
using QUALARA.Configuration.Log;

namespace QUALARA.Log
{
    /// <summary>
    /// Logging class for applicative logging, can be used for debugging.
    /// </summary>
    public static class AppLog
    {
        /// <summary>
        /// Singleton instance of log configuration.
        /// </summary>
        static LogConfig _logConfig;

        /// <summary>
        /// Message write instance.
        /// </summary>
        static ILogWriter _ilogWriter;

        /// <summary>
        /// Single thread object.
        /// </summary>
        static object _mutex;

        static AppLog()
        {
            _mutex = new object();

            _logConfig = LogConfig.getInstance();
        }

        /// <summary>
        /// Log output for Debug.
        /// </summary>
        /// <param name="level">Log level.</param>
        /// <param name="function">Function name.</param>
        /// <param name="msg">Log message.</param>
        public static void Debug(int level, string function, string msg = "")
        {
            lock (_mutex)
            {
                if (!_logConfig.LogDebugs || level > _logConfig.LogLevel)
                    return;

                var tempMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ">        " + level.ToString("00") + "@DEBUG      " + function + msg;

                _ilogWriter.write(tempMessage);
            }

        }

        /// <summary>
        /// Log output for Warning.
        /// </summary>
        /// <param name="level">Log level.</param>
        /// <param name="function">Function name.</param>
        /// <param name="msg">Log message.</param>
        public static void Warning(int level, string function, string msg = "")
        {
            lock (_mutex)
            {

                if (!_logConfig.LogWarnings || level > _logConfig.LogLevel)
                    return;

                var tempMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ">        " + level.ToString("00") + "@WARNING      " + function + msg;

                _ilogWriter.write(tempMessage);
            }

        }

        /// <summary>
        /// Log output for an Error.
        /// </summary>
        /// <param name="level">Log level.</param>
        /// <param name="function">Function name.</param>
        /// <param name="msg">Log message.</param>
        public static void Error(int level, string function, string msg = "")
        {
            lock (_mutex)
            {
                if (!_logConfig.LogErrors || level > _logConfig.LogLevel)
                    return;

                var tempMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ">        " + level.ToString("00") + "@ERROR      " + function + msg;

                _ilogWriter.write(tempMessage);
            }
        }

        /// <summary>
        /// Log output for a fatal error.
        /// </summary>
        /// <param name="level">Log level.</param>
        /// <param name="function">Function name.</param>
        /// <param name="msg">Log message.</param>
        public static void Fatal(int level, string function, string msg = "")
        {
            lock (_mutex)
            {

                if (!_logConfig.LogFatals || level > _logConfig.LogLevel)
                    return;

                var tempMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ">        " + level.ToString("00") + "@FATAL      " + function + msg;

                _ilogWriter.write(tempMessage);
            }


        }
        /// <summary>
        /// To set the instance for write messages to file, screen or etc.
        /// </summary>
        /// <param name="iLogWriter">iLogWriter instance</param>
        public static void SetLogWriter(ILogWriter iLogWriter)
        {
            _ilogWriter = iLogWriter;
        }
    }
}
