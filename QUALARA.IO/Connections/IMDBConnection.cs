/*
 * Declares an MDB link contract: connect with a by-ref device port, disconnect, wake, and a
 * send-then-receive exchange with an optional timeout.
 */
using QUALARA.Error;

namespace QUALARA.IO.Connections
{
    public interface IMDBConnection
    {
        AppError Connect(ref int devicePort);
        AppError Disconnect();
        AppError SendReceive(byte[] sendData, out byte[] receiveData, int timeoutMs = 0);
        AppError Wake();
        string InterfaceName { get; }
    }
}
