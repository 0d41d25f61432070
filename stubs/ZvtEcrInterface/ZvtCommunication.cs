// Stand-in für Cynox.ZvtEcrInterface / ZvtEcrInterface.ZvtCommunication (ZVT-ECR-Client mit der Wiffzack
// CardTerminalLibrary, nicht erhältlich), geschrieben aus dem Aufrufer PosDeviceListener EcPaymentResponse.cs: Register, Pay,
// Refund, EndOfDay an einem ZVT-Terminal über TCP (ZvtNetworkSettings) oder die serielle Schnittstelle
// (ZvtSerialPortSettings). Die ZVT-Arbeit macht der ZVT-Stack der Suite: QUALARA.IO ZVTService mit ZVTSocketProtocol
// bzw. ZVTIsoProtocol (DLE/STX-Rahmen, CRC, ACK). Die Verbindung öffnet das erste Kommando; Register lässt sie für das
// folgende Kommando offen, Pay/Refund/EndOfDay schließen sie. Pay registriert sich zuerst, wenn dieser Client es noch
// nicht getan hat. Verbindungsfehler werfen eine IOException. PayAsync (Fenviza EcModal) zahlt im Hintergrund und ruft
// mit dem Ergebnis oder der Ausnahme im Kontext des Aufrufers (dem UI-Thread) zurück; Dispose bricht ab.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections;
using QUALARA.Configuration.Log;
using QUALARA.Error;
using QUALARA.IO.Connections;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Shared.IO.Connections;
using Wiffzack.Devices.CardTerminals.Commands;
using Wiffzack.Devices.CardTerminals.Protocols.ZVT.ApplicationLayer.Parameters;
using Wiffzack.Diagnostic.Log;
using Cynox.ZvtEcrInterface;

namespace ZvtEcrInterface
{
    public class ZvtSerialPortSettings
    {
        public ZvtSerialPortSettings(string portName, int baudRate, Parity parity, StopBits stopBits)
        {
            PortName = portName;
            BaudRate = baudRate;
            Parity = parity;
            StopBits = stopBits;
        }

        public string PortName { get; }
        public int BaudRate { get; }
        public Parity Parity { get; }
        public StopBits StopBits { get; }
    }

    public class ZvtNetworkSettings
    {
        public ZvtNetworkSettings(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
        }

        public string IpAddress { get; }
        public int Port { get; }
    }

    public class ZvtCommunication : IDisposable
    {
        private readonly ZvtSerialPortSettings _serialSettings;
        private readonly ZvtNetworkSettings _networkSettings;
        private readonly TextWriter _writer;
        private IDataStream _connection;
        private ZVTService _service;
        private bool _registered;

        public ZvtCommunication(ZvtSerialPortSettings settings, TextWriter writer, LogLevel logLevel)
            : this(writer)
        {
            _serialSettings = settings;
        }

        public ZvtCommunication(ZvtNetworkSettings settings, TextWriter writer, LogLevel logLevel)
            : this(writer)
        {
            _networkSettings = settings;
        }

        private ZvtCommunication(TextWriter writer)
        {
            _writer = writer;
            AppConfig.getInstance().SetDefault();
            // das QUALARA-Log hat hier keinen Schreiber; die Nachrichten gehen über TraceEvent in den TextWriter
            LogConfig.getInstance().LogDebugs = false;
            LogConfig.getInstance().LogWarnings = false;
            LogConfig.getInstance().LogErrors = false;
            LogConfig.getInstance().LogFatals = false;
            if (!ZVTMessageFactory.CustomCommands.Any(c => c is StatusInformationCommand))
                ZVTMessageFactory.CustomCommands.Insert(0, new StatusInformationCommand());
        }

        /// <summary>Registrierung 06 00 mit der ZVT-Anmeldekonfiguration, die TLV-Elemente im TLV-Container.</summary>
        public CommandResult Register(List<TLVItem> items)
        {
            var result = new CommandResult();
            Execute(new RegistrationCommand(items ?? new List<TLVItem>()), result);
            _registered = result.Success;
            return result;
        }

        /// <summary>Zahlung 06 01 über den Betrag in Cent.</summary>
        public ZvtPaymentResult Pay(uint amount)
        {
            try
            {
                var registration = _registered ? null : Register(new List<TLVItem>());
                if (registration != null && !registration.Success)
                    return new ZvtPaymentResult(new PaymentResult
                    {
                        ProtocolSpecificErrorCode = registration.ProtocolSpecificErrorCode,
                        ProtocolSpecificErrorDescription = registration.ProtocolSpecificErrorDescription
                    });
                return new ZvtPaymentResult(Payment(new ZVTPayCommand(amount.ToString())));
            }
            finally
            {
                Close();
            }
        }

        /// <summary>Zahlung wie Pay im Hintergrund; der Rückruf läuft im Synchronisationskontext des Aufrufers.</summary>
        public void PayAsync(uint amount, Action<ZvtPaymentResult, Exception> callback)
        {
            var context = SynchronizationContext.Current;
            Task.Run(() =>
            {
                ZvtPaymentResult result = null;
                Exception exception = null;
                try
                {
                    result = Pay(amount);
                }
                catch (Exception e)
                {
                    exception = e;
                }

                if (context != null)
                    context.Post(_ => callback(result, exception), null);
                else
                    callback(result, exception);
            });
        }

        /// <summary>Gutschrift 06 31 über den Betrag in Cent.</summary>
        public PaymentResult Refund(uint amount)
        {
            try
            {
                return Payment(new ZVTRefundCommand(amount.ToString()));
            }
            finally
            {
                Close();
            }
        }

        /// <summary>Kassenschnitt 06 50.</summary>
        public CommandResult EndOfDay()
        {
            try
            {
                var result = new CommandResult();
                Execute(new ZVTReconciliationCommand(ReconciliationType.NORMAL), result);
                return result;
            }
            finally
            {
                Close();
            }
        }

        private PaymentResult Payment(ZVTBaseCommand command)
        {
            var result = new PaymentResult();
            var print = new StringBuilder();
            Open();
            _service.PrintEvent += line => print.Append(line);
            Execute(command, result);
            result.StatusInformation = (_service.LastStatusInfoCommand as StatusInformationCommand)?.ToStatusInformation();
            result.PrintDocument = print.ToString();
            return result;
        }

        private void Execute(IZVTCommand command, CommandResult result)
        {
            Open();
            AppError error = _service.ExecuteCommand(command);
            result.Success = error == AppError.APP_OK;
            if (!result.Success)
            {
                result.ProtocolSpecificErrorCode = (error as ZVTError)?.ErrorCode ?? -1;
                result.ProtocolSpecificErrorDescription = error.Msg;
            }
        }

        private void Open()
        {
            if (_service != null)
                return;

            IZVTProtocol protocol;
            AppError error;
            if (_networkSettings != null)
            {
                var connection = new TCPClientConnection(new TCPConfiguration
                {
                    IPAddress = _networkSettings.IpAddress,
                    Port = (ushort)_networkSettings.Port,
                    ConnectionTimeoutMs = 5000,
                    ReceiveTimeoutMs = 5000
                });
                error = connection.Connect();
                _connection = connection;
                protocol = new ZVTSocketProtocol(connection);
            }
            else
            {
                var connection = new SerialDeviceConnection(_serialSettings);
                error = connection.Open();
                _connection = connection;
                protocol = new ZVTIsoProtocol(connection);
            }

            if (error != AppError.APP_OK)
            {
                Close();
                throw new IOException("ZVT terminal not reachable: " + error.Msg);
            }

            protocol.TraceEvent += trace => _writer?.Write(trace);
            _service = new ZVTService(protocol);
        }

        /// <summary>Schließt die Verbindung zum Terminal; ein laufendes Kommando scheitert damit.</summary>
        public void Dispose()
        {
            Close();
        }

        private void Close()
        {
            (_connection as TCPClientConnection)?.Disconnect();
            (_connection as SerialDeviceConnection)?.Close();
            _connection = null;
            _service = null;
            _registered = false;
        }

        /// <summary>Registrierung 06 00 mit der ZVT-Anmeldekonfiguration von QUALARA und den TLV-Elementen des Aufrufers.</summary>
        private class RegistrationCommand : ZVTLoginCommand
        {
            public RegistrationCommand(IEnumerable<TLVItem> items)
                : base(AppConfig.getInstance().ZVTConfiguration.ZVTLogInConfiguration)
            {
                tlvConatainer = (tlvConatainer ?? new byte[0]).Concat(items.SelectMany(i => i.ToBerTlv())).ToArray();
            }
        }
    }
}
