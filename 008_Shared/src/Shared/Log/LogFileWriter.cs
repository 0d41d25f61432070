using System;
using System.IO;
using QUALARA.Configuration.Log;
using QUALARA.Log;

namespace QUALARA.Shared.Log.LogEvents
{
    /// <summary>
    /// Ausgabe der AppLog-Meldungen nach LogConfig: Datei (LogFileName, ab MaxLogFileSieKb umbenannt in
    /// LogFileName.1 .. LogFileName.OldLogFilesCount) und/oder Konsole. Anmelden mit AppLog.SetLogWriter(new LogFileWriter()).
    /// </summary>
    public class LogFileWriter : ILogWriter
    {
        public void write(string msg)
        {
            LogConfig config = LogConfig.getInstance();

            if (config.LogToConsole)
            {
                Console.WriteLine(msg);
            }

            if (config.LogToFile && !string.IsNullOrEmpty(config.LogFileName))
            {
                try
                {
                    var file = new FileInfo(config.LogFileName);
                    if (file.Exists && file.Length > config.MaxLogFileSieKb * 1024L)
                    {
                        for (int i = config.OldLogFilesCount; i > 0; i--)
                        {
                            string older = config.LogFileName + "." + i;
                            string newer = i == 1 ? config.LogFileName : config.LogFileName + "." + (i - 1);
                            File.Delete(older);
                            if (File.Exists(newer))
                            {
                                File.Move(newer, older);
                            }
                        }
                        File.Delete(config.LogFileName);
                    }
                    File.AppendAllText(config.LogFileName, msg + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
