/*
 * Wraps a System.IO.Ports SerialPort configured from a ComConfiguration, offering open, close,
 * send, receive and input-clearing operations that report AppError codes instead of throwing. Open
 * builds the port from the configuration held at that moment, so SetSerialConfiguration only takes
 * effect on the next Open of a closed port. Separate locks let one send and one receive run at the
 * same time, while sends are serialised with sends and receives with receives. Receive keeps
 * reading until the requested count arrives or a read fails, and writes the count actually read
 * back into length.
 */
using System;
using System.IO.Ports;
using QUALARA.Configuration.App.Sections;
using QUALARA.Error;
using QUALARA.IO.Connections;
using QUALARA.Log;
using System.Threading.Tasks;

namespace QUALARA.Shared.IO.Connections
{
    public class SerialConnection : ISerialConnection, IDataStream
    {
        private ComConfiguration _comConfig;
        private SerialPort _serialPort;
        /// <summary>
        /// Held by Send, so writes from different threads do not interleave on the wire.
        /// </summary>
        private object _writeLocker;
        /// <summary>
        /// Held by Receive, so two readers never split one incoming message between them.
        /// </summary>
        private object _readLocker;

        public SerialConnection(ComConfiguration comConfiguration)
        {
            _comConfig = comConfiguration;
            _writeLocker = new object();
            _readLocker = new object();
        }

        #region ISerialConnection

        public void SetSerialConfiguration(ComConfiguration serialConfig)
        {
            _comConfig = serialConfig;
        }

        /// <summary>
        /// Returns APP_OK without reopening when the port is already open, so configuration changes
        /// are not applied in that case. Any exception, such as an unknown port name or a port in
        /// use, becomes COM_OPEN_ERROR.
        /// </summary>
        public virtual AppError Open()
        {
            string method = "SerialConnection::Open ";
            AppLog.Debug(LogCategory.Connection, method, _comConfig.SerialName + " Data Rate: " + _comConfig.DataRate);

            try
            {
                if (_serialPort != null && _serialPort.IsOpen)
                {
                    return AppError.APP_OK;
                }

                // A ParityType other than Even, Odd, Mark or Space falls back to no parity.
                Parity parity = Parity.None;
                if (_comConfig.Parity == ComConfiguration.ParityType.Even) { parity = Parity.Even; } // Sets the usage of a parity bit.
                else if (_comConfig.Parity == ComConfiguration.ParityType.Odd) { parity = Parity.Odd; }
                else if (_comConfig.Parity == ComConfiguration.ParityType.Mark) { parity = Parity.Mark; }
                else if (_comConfig.Parity == ComConfiguration.ParityType.Space) { parity = Parity.Space; }

                // Only a StopBits value of exactly 2 selects two stop bits; any other value uses
                // one.
                StopBits stopBits = StopBits.One;
                if (_comConfig.StopBits == 2) { stopBits = StopBits.Two; }

                _serialPort = new SerialPort(_comConfig.SerialName, _comConfig.DataRate, parity, _comConfig.DataBits, stopBits);
                _serialPort.Handshake = Handshake.None;
                AppLog.Debug(LogCategory.IO, method, _comConfig.SerialName + " Data Rate: " + _comConfig.DataRate);
                _serialPort.Open();

                if (_serialPort.IsOpen)
                {
                    return AppError.APP_OK;
                }
                // else
                return AppError.COM_OPEN_ERROR;
            }
            catch (Exception e)
            {
                AppLog.Error(LogCategory.IO, method, e.ToString());
                return AppError.COM_OPEN_ERROR;
            }
        }

        /// <summary>
        /// Runs the synchronous Open on a thread-pool thread; the task completes with Open's error
        /// code.
        /// </summary>
        public Task<AppError> OpenAsync()
        {
            string method = "SerialConnection::OpenAsync ";
            AppLog.Debug(LogCategory.Connection, method, _comConfig.SerialName + " Data Rate: " + _comConfig.DataRate);

            return Task.Run<AppError>(() => { return Open(); });
        }

        /// <summary>
        /// Close errors, including a null port when Open never ran, are logged and still reported
        /// as APP_OK.
        /// </summary>
        public virtual AppError Close()
        {
            string method = "SerialConnection::Close ";
            AppLog.Debug(LogCategory.Connection, method, _comConfig.SerialName + " Data Rate: " + _comConfig.DataRate);

            try
            {
                _serialPort.Close();
            }
            catch (Exception e)
            {
                AppLog.Error(LogCategory.General, method, e.ToString());
            }

            return AppError.APP_OK;
        }

        /// <summary>
        /// A closed port returns COM_CLOSED_ERROR. Any exception from Write, including a null port
        /// before Open, returns COMMUNICATION_ERROR.
        /// </summary>
        public virtual AppError Send(byte[] data, int offset, int length)
        {
            lock (_writeLocker)
            {
                string method = "SerialConnection::Send ";
                AppLog.Debug(LogCategory.Transfer, method, _comConfig.SerialName + " offset: " + offset + " length: " + length);

                try
                {
                    if (!_serialPort.IsOpen)
                    {
                        AppLog.Error(LogCategory.General, method, "disconnected");
                        return AppError.COM_CLOSED_ERROR;
                    }

                    _serialPort.Write(data, offset, length);
                }
                catch (Exception e)
                {
                    AppLog.Error(LogCategory.General, method, e.ToString());
                    return AppError.COMMUNICATION_ERROR;
                }
            }

            return AppError.APP_OK;
        }

        /// <summary>
        /// length is both input and output: on entry it is the number of bytes wanted, and on
        /// return it is the number actually read. A timeoutMs of 0 falls back to ReceiveTimeoutMs.
        /// The timeout applies to each Read call, so the total wait can exceed it when data
        /// trickles in.
        /// </summary>
        public virtual AppError Receive(byte[] data, int offset, ref int length, int timeoutMs = 0)
        {
            lock (_readLocker)
            {
                string method = "SerialConnection::Receive ";
                AppLog.Debug(LogCategory.Transfer, method, _comConfig.SerialName + " offset: " + offset + " length: " + length + " timeoutMs: " + timeoutMs);

                int bytesRead = 0; // for exception case length must be set to 0

                try
                {
                    if (!_serialPort.IsOpen)
                    {
                        AppLog.Error(LogCategory.General, method, "disconnected");
                        return AppError.COM_CLOSED_ERROR;
                    }

                    if (timeoutMs == 0)
                    {
                        timeoutMs = _comConfig.ReceiveTimeoutMs;
                    }

                    _serialPort.ReadTimeout = timeoutMs;

                    while (bytesRead < length)
                    {
                        // Reads into the unfilled tail of the caller's buffer. For example, asking
                        // for 10 bytes at offset 2 with 4 already read requests up to 6 more at
                        // index 6.
                        int currentBytesRead = _serialPort.Read(data, offset + bytesRead, length - bytesRead);

                        if (currentBytesRead == 0) // means receive timeout occured
                        {
                            length = bytesRead;

                            return AppError.RECEIVE_TIMEOUT_ERROR;
                        }

                        bytesRead += currentBytesRead;
                    }

                    length = bytesRead;
                }
                catch (Exception e)
                {
                    length = bytesRead; // workaround: make sure caller don't use any old or invalid length references value!

                    AppLog.Error(LogCategory.General, method, e.ToString());
                    // A timeout thrown by Read also ends here, so partial data is kept. For
                    // example, asking for 10 bytes and getting 4 before the timeout returns
                    // RECEIVE_TIMEOUT_ERROR with length 4. Every other exception is reported as
                    // the same code.
                    return AppError.RECEIVE_TIMEOUT_ERROR;
                }
            }

            return AppError.APP_OK;
        }

        /// <summary>
        /// Reads and discards the bytes waiting in the receive buffer, using a scratch buffer sized
        /// to the count present at the start. Errors are swallowed and APP_OK is returned.
        /// </summary>
        public AppError ClearInputBuffer()
        {
            try
            {
                // clear input buffer
                byte[] buf = new byte[_serialPort.BytesToRead];
                while (_serialPort.BytesToRead != 0)
                {
                    if (_serialPort.Read(buf, 0, buf.Length) <= 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }

            return AppError.APP_OK;
        }

        #endregion

        /// <summary>
        /// Returns an empty string when there is no configuration or it has no serial name.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                if (_comConfig?.SerialName != null)
                {
                    return _comConfig.SerialName;
                }
                // else
                return "";
            }
        }
    }
}
