using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using QUALARA.Configuration.App.Sections;
using QUALARA.Error;
using QUALARA.IO.Connections;
using QUALARA.Log;

namespace QUALARA.Shared.IO.Connections
{
    /// <summary>
    /// TCP-Client-Verbindung zum Terminal (TcpClient), Gegenstück zu SerialConnection.
    /// Receive liest genau "length" Bytes innerhalb von timeoutMs (0: ReceiveTimeoutMs der Konfiguration).
    /// </summary>
    public class TCPClientConnection : ITCPClientConnection, IDataStream
    {
        protected TCPConfiguration _tcpConfig;
        private TcpClient _tcpClient;
        private Stream _stream;
        private object _writeLocker;
        private object _readLocker;

        // gelesene, noch nicht abgeholte Bytes und ein noch laufender Lesevorgang (bleibt über einen Timeout hinweg bestehen)
        private byte[] _readBuffer;
        private int _readPos;
        private int _readLen;
        private Task<int> _pendingRead;

        public event Action Disconnected;

        public TCPClientConnection(TCPConfiguration tcpConfiguration)
        {
            _tcpConfig = tcpConfiguration;
            _writeLocker = new object();
            _readLocker = new object();
            _readBuffer = new byte[4096];
        }

        #region ITCPClientConnection

        public void SetTCPConfiguration(TCPConfiguration tcpConfiguration)
        {
            _tcpConfig = tcpConfiguration;
        }

        public AppError Connect()
        {
            string method = GetType().Name + "::Connect ";
            AppLog.Debug(LogCategory.Connection, method, ConnectionName);

            if (_stream != null)
            {
                return AppError.APP_OK;
            }

            try
            {
                _tcpClient = new TcpClient();
                Task connectTask = _tcpClient.ConnectAsync(_tcpConfig.IPAddress, _tcpConfig.Port);
                if (!connectTask.Wait(_tcpConfig.ConnectionTimeoutMs))
                {
                    Close();
                    return AppError.CONNECTION_TIMEOUT_ERROR;
                }

                _stream = OpenStream(_tcpClient.GetStream());
            }
            catch (Exception e)
            {
                AppLog.Error(LogCategory.Connection, method, e.ToString());
                Close();
                return AppError.COMMUNICATION_ERROR;
            }

            _readPos = _readLen = 0;
            _pendingRead = null;
            return AppError.APP_OK;
        }

        public AppError Disconnect()
        {
            AppLog.Debug(LogCategory.Connection, GetType().Name + "::Disconnect ", ConnectionName);
            bool wasConnected = _stream != null;
            Close();
            if (wasConnected)
            {
                Disconnected?.Invoke();
            }
            return AppError.APP_OK;
        }

        public AppError Send(byte[] data, int offset, int length)
        {
            lock (_writeLocker)
            {
                string method = GetType().Name + "::Send ";
                AppLog.Debug(LogCategory.Transfer, method, ConnectionName + " offset: " + offset + " length: " + length);

                if (_stream == null)
                {
                    return AppError.HOST_DISCONNECTED_ERROR;
                }

                try
                {
                    _stream.Write(data, offset, length);
                    _stream.Flush();
                }
                catch (Exception e)
                {
                    AppLog.Error(LogCategory.General, method, e.ToString());
                    return AppError.COMMUNICATION_ERROR;
                }
            }

            return AppError.APP_OK;
        }

        public AppError Receive(byte[] data, int offset, ref int length, int timeoutMs = 0)
        {
            lock (_readLocker)
            {
                string method = GetType().Name + "::Receive ";
                AppLog.Debug(LogCategory.Transfer, method, ConnectionName + " offset: " + offset + " length: " + length + " timeoutMs: " + timeoutMs);

                int bytesRead = 0;
                if (_stream == null)
                {
                    length = 0;
                    return AppError.HOST_DISCONNECTED_ERROR;
                }

                if (timeoutMs == 0)
                {
                    timeoutMs = _tcpConfig.ReceiveTimeoutMs;
                }

                Stopwatch watch = Stopwatch.StartNew();
                try
                {
                    while (bytesRead < length)
                    {
                        int remaining = Math.Max(0, timeoutMs - (int)watch.ElapsedMilliseconds);
                        int currentBytesRead = ReadSome(data, offset + bytesRead, length - bytesRead, remaining);
                        if (currentBytesRead < 0)
                        {
                            length = bytesRead;
                            return AppError.RECEIVE_TIMEOUT_ERROR;
                        }
                        if (currentBytesRead == 0)
                        {
                            length = bytesRead;
                            AppLog.Error(LogCategory.General, method, "disconnected");
                            Disconnect();
                            return AppError.HOST_DISCONNECTED_ERROR;
                        }
                        bytesRead += currentBytesRead;
                    }
                }
                catch (Exception e)
                {
                    length = bytesRead;
                    AppLog.Error(LogCategory.General, method, e.ToString());
                    Disconnect();
                    return AppError.HOST_DISCONNECTED_ERROR;
                }

                length = bytesRead;
            }

            return AppError.APP_OK;
        }

        public AppError ClearInputBuffer()
        {
            lock (_readLocker)
            {
                try
                {
                    byte[] buf = new byte[_readBuffer.Length];
                    _readPos = _readLen = 0;
                    while (_stream != null && ReadSome(buf, 0, buf.Length, 0) > 0)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }

            return AppError.APP_OK;
        }

        #endregion

        public string ConnectionName
        {
            get
            {
                if (_tcpConfig?.IPAddress != null)
                {
                    return _tcpConfig.IPAddress + ":" + _tcpConfig.Port;
                }
                // else
                return "";
            }
        }

        /// <summary>
        /// Datenstrom über der Socket-Verbindung; SSLClientConnection legt hier TLS darüber.
        /// </summary>
        protected virtual Stream OpenStream(NetworkStream networkStream)
        {
            return networkStream;
        }

        /// <summary>
        /// Liest höchstens count Bytes: -1 bei Timeout, 0 wenn die Gegenstelle geschlossen hat.
        /// </summary>
        private int ReadSome(byte[] data, int offset, int count, int timeoutMs)
        {
            if (_readPos >= _readLen)
            {
                if (_pendingRead == null)
                {
                    _pendingRead = _stream.ReadAsync(_readBuffer, 0, _readBuffer.Length);
                }
                if (!_pendingRead.Wait(timeoutMs))
                {
                    return -1;
                }
                int n = _pendingRead.Result;
                _pendingRead = null;
                if (n <= 0)
                {
                    return 0;
                }
                _readPos = 0;
                _readLen = n;
            }

            int copy = Math.Min(count, _readLen - _readPos);
            Array.Copy(_readBuffer, _readPos, data, offset, copy);
            _readPos += copy;
            return copy;
        }

        private void Close()
        {
            try
            {
                _stream?.Dispose();
                _tcpClient?.Close();
            }
            catch (Exception)
            {
            }
            _stream = null;
            _tcpClient = null;
            _pendingRead = null;
        }
    }
}
