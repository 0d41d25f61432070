namespace IButtonClassLib
{
    using System;
    using System.IO;
    using System.IO.Ports;
    using System.Threading;

    // Führt einen Befehl am seriellen Port des IButton-Lesers aus: Befehl senden,
    // die Verzögerung (delay * Timeout-Multiplikator) abwarten, die Antwort lesen.
    public class SerialPortHandler
    {
        // der geöffnete Port des Lesegerätes
        private SerialPort comPort;
        // Wartezeit in ms zwischen Senden und Lesen
        private int delay;
        // Multiplikator der Wartezeit (langsame Leser, z.B. TMR900)
        private int timeOutMultiplikator;
        // optionale Protokollausgabe
        private TextWriter trace;

        public SerialPortHandler(SerialPort port, int delay, TextWriter trace)
        {
            comPort = port;
            this.delay = delay;
            this.trace = trace;
            timeOutMultiplikator = 1;
        }

        public void SetTimeOutMultiplikator(int multiplikator)
        {
            timeOutMultiplikator = multiplikator;
        }

        // sendet den Befehl und liest die Antwort
        //  \param command der auszuführende Befehl
        //  \return gelesenes Byte-Array, falls erfolgreich; null, falls Fehler oder keine Antwort
        public byte[] ExecuteCommand(byte[] command)
        {
            try
            {
                if (comPort == null || !comPort.IsOpen)
                    return null;
                comPort.DiscardInBuffer();
                comPort.Write(command, 0, command.Length);
                Thread.Sleep(delay * timeOutMultiplikator);
                int count = comPort.BytesToRead;
                if (count <= 0)
                    return null;
                var response = new byte[count];
                int read = 0;
                while (read < count)
                    read += comPort.Read(response, read, count - read);
                trace?.WriteLine("IButton: " + BitConverter.ToString(command) + " -> " + BitConverter.ToString(response));
                return response;
            }
            catch (Exception e)
            {
                trace?.WriteLine("IButton: " + e.Message);
                return null;
            }
        }
    }
}
