using QUALARA.Error;
using QUALARA.IO.Protocols.OPI.Commands;
using System;

namespace QUALARA.IO.Protocols.OPI
{
    /// <summary>
    /// ReadCommand's out parameter must be assigned even when an error is returned, and timeoutMs
    /// defaults to 0.
    /// </summary>
    public interface IOPIProtocol
    {
        event Action<string> TraceEvent;

        /// <summary>
        /// Low level API method
        /// Read a command from Terminal
        /// </summary>
        AppError ReadCommand(out IOPICommand opiCommand, int timeoutMs = 0);

        /// <summary>
        /// Low level API method
        /// Send Command to the Terminal
        /// </summary>
        AppError SendCommand(IOPICommand opiCommand);

        /// <summary>
        /// Low level API method
        /// Clear the read buffer
        /// </summary>
        AppError ClearInputBuffer();
    }
}
