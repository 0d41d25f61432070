/*
 * Combines the socket client and data-stream contracts, and adds a setter for TCP configuration.
 */
using QUALARA.Configuration.App.Sections;

namespace QUALARA.IO.Connections
{
    public interface ISSLClientConnection : ISocketClientConnection, IDataStream
    {
        void SetTCPConfiguration(TCPConfiguration tcpConfiguration);
    }
}
