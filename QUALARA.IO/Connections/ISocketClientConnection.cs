/*
 * Adds connect, disconnect and a Disconnected notification event to the data-stream contract.
 */
using QUALARA.Error;
using System;

namespace QUALARA.IO.Connections
{
    public interface ISocketClientConnection : IDataStream  
    {
        AppError Connect();
        AppError Disconnect();
        event Action Disconnected;
    }
}
