/*
 * Extends the data-stream contract with a synchronous and a task-based open, a close, and a setter
 * for serial port configuration.
 */
using QUALARA.Configuration.App.Sections;
using QUALARA.Error;
using System.Threading.Tasks;

namespace QUALARA.IO.Connections
{
    public interface ISerialConnection : IDataStream
    {
        AppError Open();
        Task<AppError> OpenAsync();
        AppError Close();
        void SetSerialConfiguration(ComConfiguration serialConfig);
    }
}
