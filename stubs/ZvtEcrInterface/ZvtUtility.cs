// Teil des ZVT-Client-Stand-ins (siehe ZvtCommunication.cs), geschrieben aus dem Aufrufer Fenviza EcModal.Execute: eine
// Zahlung am Terminal an der seriellen Schnittstelle (9600 Baud, 8N2) in einem Aufruf. Messages sammelt die
// ZVT-Nachrichten des laufenden Vorgangs (EcModal zeigt alle 1,5 s die letzte), ErrorMessage den Grund eines Fehlschlags.
// Die Zahlung selbst macht ZvtCommunication.Pay.
using System.Collections.Concurrent;
using System.IO;
using System.IO.Ports;
using System.Text;
using Wiffzack.Diagnostic.Log;

namespace ZvtEcrInterface
{
    public static class ZvtUtility
    {
        public static ConcurrentQueue<string> Messages { get; private set; } = new ConcurrentQueue<string>();

        public static string ErrorMessage { get; private set; } = string.Empty;

        /// <summary>Zahlung über den Betrag in Cent; true, wenn das Terminal sie bestätigt.</summary>
        public static bool ProcessPayment(int amount, string serialPort)
        {
            Messages = new ConcurrentQueue<string>();
            ErrorMessage = string.Empty;
            try
            {
                var communication = new ZvtCommunication(new ZvtSerialPortSettings(serialPort, 9600, Parity.None, StopBits.Two),
                    new MessageWriter(), LogLevel.All);
                var result = communication.Pay((uint)amount);
                if (!result.Success)
                    ErrorMessage = result.ProtocolSpecificErrorDescription;
                return result.Success;
            }
            catch (IOException e)
            {
                ErrorMessage = e.Message;
                return false;
            }
        }

        /// <summary>Schreibt jede ZVT-Nachricht, die ZvtCommunication protokolliert, in Messages.</summary>
        private class MessageWriter : TextWriter
        {
            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(string value)
            {
                if (!string.IsNullOrWhiteSpace(value))
                    Messages.Enqueue(value.Trim());
            }
        }
    }
}
