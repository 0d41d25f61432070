/*
 * Declares a listening server contract whose AcceptEvent callback is handed an accepted socket
 * client connection.
 */
using QUALARA.Error;
using System;

namespace QUALARA.IO.Connections
{
    public interface ISocketServerConnection
    {
        AppError DoListen();
        AppError Close();
        Action<ISocketClientConnection> AcceptEvent { get; set; }
    }
}
