/*
 * Supplies streams for the log configuration, the app configuration and its export.
 */
using System.IO;

namespace QUALARA.Configuration
{
    public interface IConfigStream
    {
        Stream GetLogConfigStream();
        Stream GetAppConfigStream();
        Stream GetAppConfigExportStream();
    }
}
