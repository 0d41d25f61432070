namespace IButtonClassLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.IO.Ports;
    using System.Threading;

    public abstract class IButton
    {
        private string removeString;
        // Hersteller des IButtonslesers
        private IButtonManufacturers iButtonManufacturer;
        // Verzögerung für alle Befehle bis auf erstes Lesen Seriennummer
        protected int delay;
        // Flags, die den Thread stoppen
        protected volatile bool stopThread;
        // Seriennummer des IButton
        protected string romNumber;
        // Fehlermeldung
        protected string errorMessage;
        // Comport
        protected SerialPort comPort;
        // Portname (z.B. COM2)
        protected string portName;
        // Portnummer, gibt die Nummer nach "COM" an
        protected int portNum;
        // Porttype (0 = kein Port, 1 = normaler Port, 2 = USB Port)
        protected int portType;

        // Signalisierung, daß neue IButton eingelegt
        public delegate void IButtonConnectEventHandler(object source, EventArgs e);
        public event IButtonConnectEventHandler Connect;
        [SpecialName]
        protected void raise_Connect(object source, EventArgs e)
        {
            var eventHandler = Connect;
            if (eventHandler != null)
                eventHandler(source, e);
        }

        // Signalisierung, daß IButton entnommen
        public delegate void IButtonDisconnectEventHandler(object source, EventArgs e);
        public event IButtonDisconnectEventHandler Disconnect;
        [SpecialName]
        protected void raise_Disconnect(object source, EventArgs e)
        {
            var eventHandler = Disconnect;
            if (eventHandler != null)
                eventHandler(source, e);
        }

        // findet die zusätzlich ans System angeschlossenen weiteren Ports
        //  \return true, wenn erfolgreich; false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool FindPorts()
        {
            try
            {
                foreach (var name in SerialPort.GetPortNames())
                {
                    if (!comPort.IsOpen)
                    {
                        comPort.PortName = name;
                        try
                        {
                            comPort.Open();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (comPort.IsOpen)
                    {
                        portName = name;
                        // Aufruf der abstrakten Funktion zur Erkennung des Lesegerätes
                        //  Berechnung der Portnummer und speichern
                        if (FindIButtonReader())
                        {
                            portNum = Convert.ToInt32(portName.Substring(3));
                            portType = 1;
                            comPort.Close();
                            return true;
                        }
                        comPort.Close();
                    }
                }
                portName = null;
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                portName = null;
                return false;
            }
        }

        // vergleicht zwei Byte-Arrays miteinander
        //  \param readBuff gelesener Inhalt
        //  \param expectedResponse jetzt gültiger Inhalt
        //  \return true, wenn erfolgreich; false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool Compare(byte[] readBuff, byte[] expectedResponse)
        {
            var length = readBuff.Length;
            if (length != expectedResponse.Length)
                return false;
            for (int index = 0; index < length; ++index)
            {
                if (readBuff[index] != expectedResponse[index])
                    return false;
            }
            return true;
        }

        // Wertet eine Befehlsausführung aus
        //  \param command der auszuführende Befehl
        //  \return gelesenes Byte-Array, falls erfolgreich; null, falls Fehler
        protected byte[] ResponseCommand(byte[] command)
        {
            var serialPortHandler = new SerialPortHandler(comPort, delay, null);
            if (iButtonManufacturer == IButtonManufacturers.TMR900)
                serialPortHandler.SetTimeOutMultiplikator(15);
            else
                serialPortHandler.SetTimeOutMultiplikator(1);
            return serialPortHandler.ExecuteCommand(command);
        }

        // Wertet eine Befehlsausführung aus
        //  \param command der auszuführende Befehl
        //  \param expectedResponse der erwartete Ausgangsstring
        //  \param errMsg die Fehlermeldung, falls Komunikation nicht
        //   wunschgemäß verläuft
        //  \return true, wenn Abbruch ohne Fehler;
        //   false, wenn Kommunikationsfehler
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool ExecuteCommand(byte[] command, byte[] expectedResponse, string errMsg)
        {
            var array = ResponseCommand(command);
            if (array != null)
            {
                if (Compare(array, expectedResponse))
                    return true;
                errorMessage = errMsg;
            }
            return false;
        }

        // Behandelt die vom Port empfangenen Daten des IButtonreaders
        public virtual void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            errorMessage = null;
            var readline = comPort.ReadLine();
            if (readline == removeString)
            {
                EventArgs args = new EventArgs();
                var eventHandler = Disconnect;
                if (eventHandler != null)
                    eventHandler(this, args);
            }
            else if (readline.Length == 17)
            {
                romNumber = readline.Substring(1, 16);
                EventArgs args = new EventArgs();
                var eventHandler = Connect;
                if (eventHandler != null)
                    eventHandler(this, args);
            }
            else
                errorMessage = "Die Information aus dem COM-Port konnte nicht erkannt werden";
        }

        public IButtonManufacturers IButtonManufacturer
        {
            set { iButtonManufacturer = value; }
            get { return iButtonManufacturer; }
        }

        // liefert die Portnummer nach COM
        //  \return Portnummer
        public abstract int PortNum
        {
            get;
            set;
        }

        // liefert den Porttyp
        //  \return Porttyp
        public abstract int PortType
        {
            get;
            set;
        }

        // Startet das Lesegerät
        //  \return true, falls erfolgreich, false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool Start();

        // Stoppt das Lesegerät
        public abstract void Stop();

        // gibt die Fehlermeldung zurück
        //  \return Fehlermeldung
        public string GetErrorMessage()
        {
            return errorMessage;
        }

        // löscht die Fehlermeldung
        public void ClearErrorMessage()
        {
            errorMessage = null;
        }

        // gibt die Seriennummer des iButtons zurück
        //  \return Seriennummer
        public string GetRomNumber()
        {
            return romNumber;
        }

        public IButton()
        {
            removeString = "E*****E\r";
            this.delay = 200;
            errorMessage = null;
            portNum = 0;
            portType = 0;
        }

        // findet das iButton-Schreib/Lesegerät
        //  \return true, falls erfolgreich, false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool FindIButtonReader();
    }
}

namespace IButtonClassLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.IO.Ports;

    public class JTIButton : IButton
    {
        // prüft die Einstellungen des Lesegerätes
        //  \return true, wenn erfolgreich; false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CheckSettings()
        {
            var command = new byte[5]
            {
            27, 28, 0, 16, 31
            };
            var expectedResponse = new byte[36]
            {
            27, 28, 0, 16, 31, 0, 0, 0, 0, 16,
            0, 32, 32, 32, 32, 32, 32, 32, 0, 32,
            32, 32, 32, 32, 32, 32, 7, 69, 42, 42,
            42, 42, 42, 69, 1, 0
            };
            if (!FindIButtonReader())
                return false;
            return ExecuteCommand(command, expectedResponse, "");
        }

        // schreibt die Einstellungen des Lesegerätes
        //  \return true, wenn erfolgreich; false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        private bool WriteSettings()
        {
            var command = new byte[36]
            {
            27, 29, 0, 16, 31, 0, 0, 0, 0, 16,
            0, 32, 32, 32, 32, 32, 32, 32, 0, 32,
            32, 32, 32, 32, 32, 32, 7, 69, 42, 42,
            42, 42, 42, 69, 1, 0
            };
            var expectedResponse = new byte[6]
            {
            27, 29, 0, 16, 1, 170
            };
            if (!FindIButtonReader())
                return false;
            return ExecuteCommand(command, expectedResponse, "Falsche Antwort nach dem Befehl <WriteSettings>");
        }

        // findet das iButton-Schreib/Lesegerät
        //  \return true, falls erfolgreich, false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool FindIButtonReader()
        {
            var command = new byte[2] { 27, 0 };
            var expectedResponse = new byte[10]
            {
            27, 0, 7, 74, 66, 45, 49, 51, 48, 48
            };
            return ExecuteCommand(command, expectedResponse, "Falsche Antwort vom JarlTeh1300B-Leser");
        }

        public JTIButton()
        {
            comPort = new SerialPort("COM1", 9600, Parity.None, 8, StopBits.One);
            comPort.WriteTimeout = -1;
            comPort.ReadBufferSize = 4096;
        }

        // Startet das Lesegerät
        //  \return true, falls erfolgreich, false bei Fehler
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Start()
        {
            try
            {
                if (!comPort.IsOpen)
                {
                    comPort.PortName = portName;
                    comPort.Open();
                }
                errorMessage = null;
                // Setzen der Einstellungen des Lesegerts
                if (!CheckSettings())
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                        return false;
                    if (!WriteSettings() && !string.IsNullOrEmpty(errorMessage))
                        return false;
                }

                // findet den JarlTeh1300-Leser
                if(!FindIButtonReader())
                    return false;

                // Anmelden der Empfangsbehandlung
                comPort.DataReceived += new SerialDataReceivedEventHandler(DataReceived);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                if (comPort.IsOpen)
                    comPort.Close();
                return false;
            }
            return true;
        }

        // Setzt das Stopflag und schließt den Port
        public override void Stop()
        {
            stopThread = true;
            comPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceived);
            if (comPort.IsOpen)
                comPort.Close();
        }

        // liefert die Portnummer nach COM
        //  \return Portnummer
        public override int PortNum 
        {
            set 
            {
                portNum = value;
                portName = "COM" + portNum.ToString();
            }
            get { return portNum; }
        }

        // liefert den Porttyp
        //  \return Porttyp
        public override int PortType
        {
            set { portType = value; }
            get { return portType; }
        }
    }
}
