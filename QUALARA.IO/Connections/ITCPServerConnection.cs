/*
 * Adds a TCP configuration setter to the socket server's listen-and-accept contract.
 */
using QUALARA.Configuration.App.Sections;

namespace QUALARA.IO.Connections
{
    public interface ITCPServerConnection : ISocketServerConnection
    {
        void SetTCPConfiguration(TCPConfiguration tcpConfiguration);
    }
}
