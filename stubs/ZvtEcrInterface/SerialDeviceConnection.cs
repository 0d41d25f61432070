// Teil des ZVT-Client-Stand-ins (siehe ZvtCommunication.cs): die serielle Schnittstelle zum Terminal als IDataStream
// für QUALARAs ZVTIsoProtocol. Unter Linux/Mono wird die Gerätedatei mit stty eingestellt und direkt gelesen und
// geschrieben (Monos SerialPort scheitert an Geräten ohne Modemleitungen, etwa einem pty); unter Windows QUALARAs
// SerialConnection.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using QUALARA.Configuration.App.Sections;
using QUALARA.Error;
using QUALARA.IO.Connections;
using QUALARA.Shared.IO.Connections;

namespace ZvtEcrInterface
{
    internal class SerialDeviceConnection : IDataStream
    {
        private readonly ZvtSerialPortSettings _settings;
        private readonly BlockingCollection<byte> _received = new BlockingCollection<byte>();
        private SerialConnection _serialConnection;
        private FileStream _device;
        private Thread _reader;
        private volatile bool _closed;

        public SerialDeviceConnection(ZvtSerialPortSettings settings)
        {
            _settings = settings;
        }

        public string ConnectionName => _settings.PortName;

        private static bool IsUnix => Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;

        public AppError Open()
        {
            if (!IsUnix)
            {
                _serialConnection = new SerialConnection(new ComConfiguration
                {
                    SerialName = _settings.PortName,
                    DataRate = _settings.BaudRate,
                    DataBits = 8,
                    Parity = (ComConfiguration.ParityType)Enum.Parse(typeof(ComConfiguration.ParityType), _settings.Parity.ToString()),
                    StopBits = (byte)(_settings.StopBits == StopBits.Two ? 2 : 1),
                    ReceiveTimeoutMs = 5000
                });
                return _serialConnection.Open();
            }

            var path = _settings.PortName != null && _settings.PortName.StartsWith("/") ? _settings.PortName : "/dev/" + _settings.PortName;
            var parity = _settings.Parity == Parity.None ? "-parenb" : _settings.Parity == Parity.Odd ? "parenb parodd" : "parenb -parodd";
            var stty = Process.Start(new ProcessStartInfo("stty", "-F \"" + path + "\" " + _settings.BaudRate + " raw -echo cs8 min 0 time 1 " + parity +
                                                                  (_settings.StopBits == StopBits.Two ? " cstopb" : " -cstopb"))
            { UseShellExecute = false, RedirectStandardError = true });
            stty.WaitForExit();
            if (stty.ExitCode != 0)
                return AppError.COM_OPEN_ERROR;
            try
            {
                _device = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            }
            catch (Exception)
            {
                return AppError.COM_OPEN_ERROR;
            }
            // stty "min 0 time 1": ein read kehrt nach 0,1 s auch ohne Daten zurück, so endet der Leser mit Close
            _reader = new Thread(() =>
            {
                var buffer = new byte[256];
                try
                {
                    while (!_closed)
                    {
                        var count = _device.Read(buffer, 0, buffer.Length);
                        for (var i = 0; i < count; i++)
                            _received.Add(buffer[i]);
                    }
                }
                catch (Exception)
                {
                    // Gerät weg
                }
            }) { IsBackground = true };
            _reader.Start();
            return AppError.APP_OK;
        }

        public void Close()
        {
            _serialConnection?.Close();
            _closed = true;
            _reader?.Join(1000);
            _device?.Dispose();
            _device = null;
        }

        public AppError Send(byte[] data, int offset, int length)
        {
            if (_serialConnection != null)
                return _serialConnection.Send(data, offset, length);
            try
            {
                _device.Write(data, offset, length);
                _device.Flush();
                return AppError.APP_OK;
            }
            catch (Exception)
            {
                return AppError.COMMUNICATION_ERROR;
            }
        }

        /// <summary>Liest genau "length" Bytes innerhalb von timeoutMs (0: 5 s).</summary>
        public AppError Receive(byte[] data, int offset, ref int length, int timeoutMs = 0)
        {
            if (_serialConnection != null)
                return _serialConnection.Receive(data, offset, ref length, timeoutMs);
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs == 0 ? 5000 : timeoutMs);
            for (var i = 0; i < length; i++)
            {
                var left = (int)Math.Max(0, (until - DateTime.UtcNow).TotalMilliseconds);
                if (!_received.TryTake(out data[offset + i], left))
                {
                    length = i;
                    return AppError.RECEIVE_TIMEOUT_ERROR;
                }
            }
            return AppError.APP_OK;
        }

        public AppError ClearInputBuffer()
        {
            if (_serialConnection != null)
                return _serialConnection.ClearInputBuffer();
            while (_received.TryTake(out _))
            {
            }
            return AppError.APP_OK;
        }
    }
}
