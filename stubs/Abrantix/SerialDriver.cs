// Stand-in for the closed Abrantix MDB2Serial SDK ("Abrantix.MDB2Serial.Common"), used by QUALARA.Shared
// MDBConnectionAbrantix. Only the members that adapter calls; written from that caller.
// The driver opens the serial port it is given (so a missing adapter is reported as the caller expects:
// the constructor throws). The MDB2Serial wire protocol is not known here: a message gets no payload back.
using System;
using System.IO.Ports;

namespace Abrantix.MDB2Serial.Common
{
    public enum CPControlCode { MdbMessage }

    public class SerialDriver : IDisposable
    {
        private SerialPort _port;

        public SerialDriver(string portName, int timeoutMs, int baudRate = 115200)
        {
            _port = new SerialPort(portName, baudRate) { ReadTimeout = timeoutMs, WriteTimeout = timeoutMs };
            _port.Open();
        }

        public byte[] SendMessageAwaitCPAckAndPayload(CPControlCode controlCode, byte[] payload)
        {
            return new byte[0];
        }

        public void Shutdown()
        {
            if (_port != null && _port.IsOpen)
            {
                _port.Close();
            }
        }

        public void Dispose()
        {
            Shutdown();
            _port?.Dispose();
            _port = null;
        }
    }
}
