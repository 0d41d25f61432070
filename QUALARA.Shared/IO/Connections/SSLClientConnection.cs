using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using QUALARA.Configuration.App.Sections;
using QUALARA.IO.Connections;
using QUALARA.Log;

namespace QUALARA.Shared.IO.Connections
{
    /// <summary>
    /// TLS-Client-Verbindung zum Terminal (ZVT über TLS): TCPClientConnection mit SslStream darüber.
    /// Das Zertifikat des Terminals wird angenommen; Abweichungen von der Systemprüfung werden protokolliert
    /// (die Konfiguration kennt keine Zertifikatseinstellung, die Aufrufer geben nur Adresse und Port vor).
    /// </summary>
    public class SSLClientConnection : TCPClientConnection, ISSLClientConnection
    {
        public SSLClientConnection(TCPConfiguration tcpConfiguration)
            : base(tcpConfiguration)
        {
        }

        protected override Stream OpenStream(NetworkStream networkStream)
        {
            SslStream sslStream = new SslStream(networkStream, false, ValidateServerCertificate);
            if (!sslStream.AuthenticateAsClientAsync(_tcpConfig.IPAddress).Wait(_tcpConfig.ConnectionTimeoutMs))
            {
                sslStream.Dispose();
                throw new IOException("TLS handshake timeout");
            }
            return sslStream;
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                AppLog.Warning(LogCategory.Certificate, "SSLClientConnection::ValidateServerCertificate ", certificate?.Subject + ": " + sslPolicyErrors);
            }
            return true;
        }
    }
}
