// Stand-in für den Magnetschlüssel-Leser aus "WindowsNative" (Herstellerbibliothek, nicht erhältlich), geschrieben
// aus dem Aufrufer PosDeviceListener MagneticLockUtility. Der Leser meldet einen Schlüssel als Textzeile (Schlüsselcode); gelesen
// wird die Gerätedatei aus der Umgebungsvariablen MAGNETIC_KEY_DEVICE (serieller Port oder pty). Ohne sie steckt
// nie ein Schlüssel. Eine leere Zeile meldet, dass der Schlüssel abgezogen wurde (Disconneted, so heißt das Ereignis beim Aufrufer).
using System;
using System.IO;
using System.Threading;

namespace WindowsNative
{
    public class MagneticLockEventArgs : EventArgs
    {
        public MagneticLockEventArgs(string keyCode)
        {
            KeyCode = keyCode;
        }

        public string KeyCode { get; }
    }

    public class MageneticKeyWrapper
    {
        private volatile bool _stopped;
        private volatile bool _listening;

        public event EventHandler Connected;

        public event EventHandler Disconneted;

        /// <summary>Beginnt sofort zu lesen.</summary>
        public MageneticKeyWrapper()
        {
            StartListener();
        }

        /// <summary>Liest (wieder), wenn nicht schon gelesen wird.</summary>
        public void StartListener()
        {
            _stopped = false;
            var device = Environment.GetEnvironmentVariable("MAGNETIC_KEY_DEVICE");
            if (!_listening && !string.IsNullOrEmpty(device))
            {
                _listening = true;
                new Thread(() => Listen(device)) { IsBackground = true }.Start();
            }
        }

        public void StopListener()
        {
            _stopped = true;
        }

        private void Listen(string device)
        {
            try
            {
                using (var reader = new StreamReader(new FileStream(device, FileMode.Open, FileAccess.Read)))
                {
                    string line;
                    while (!_stopped && (line = reader.ReadLine()) != null)
                    {
                        if (_stopped)
                            break;
                        if (line.Trim().Length > 0)
                            Connected?.Invoke(this, new MagneticLockEventArgs(line.Trim()));
                        else
                            Disconneted?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("MagneticKey: " + e.Message);
            }
            _listening = false;
        }
    }
}
