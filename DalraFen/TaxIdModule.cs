/*
 * Talks to a smart card through PC/SC. SCardConnect establishes a system context, requires exactly
 * one reader, starts card monitoring on it and connects in shared mode, caching the negotiated
 * protocol and the send PCI. The command methods build ISO 7816 APDUs and pass them to
 * SmartCardExchange, which reports failure by returning null and setting ExceptionMessage. Card
 * insertion and removal seen by the monitor created in the constructor are re-raised through the
 * CardInserted and CardRemoved handlers.
 */
using System;
using System.Linq;
using PCSC;
using PCSC.Monitoring;
using PCSC.Iso7816;
using PCSC.Utils;

namespace DalraFen
{
    public class TaxIdModule
    {
        /// <summary>
        /// Holds the reason for the last failure; it is reset to null at the start of each exchange
        /// and on a successful connect or a disconnect.
        /// </summary>
        public string ExceptionMessage { get; set; } = null;
        /// <summary>
        /// Size of the receive buffer handed to Transmit.
        /// </summary>
        public const int MaxReciveBufferSize = 300;

        public int Base32Uid { get; private set; } = 0;
        public int Base32DemoUid { get; private set; } = 0;



        /// <summary>
        /// Send PCI taken from the protocol negotiated in SCardConnect.
        /// </summary>
        public IntPtr SenderSCardPci { get; set; } = IntPtr.Zero;
        public bool LibActivated { get; set; } = false;
        public bool LibDemo { get; set; } = false;
        public ISCardContext SCardContext { get; set; } = null;

        public ISCardMonitor CardMonitor { get; set; } = null;


        public SCardPCI RecieverSCardPci { get; set; }

        public IsoCase IsoCase { get; set; } = IsoCase.Case1;
        /// <summary>
        /// Protocol cached at connect time and used to parse responses in SmartCardExchange.
        /// </summary>
        public SCardProtocol ActiveProtocol { get; set; } = SCardProtocol.Unset;

        public SCardReader SCardId { get; set; } = null;
        public string SCardReaderName { get; set; } = null;


        /// <summary>
        /// Sends one command APDU within its own card transaction and returns the response buffer
        /// only when the status words are 90 00. A failed begin, a failed transmission, any other
        /// status or an exception each return null and store a message. isoCase must match the
        /// command's case so the response is parsed correctly.
        /// </summary>
        protected byte[] SmartCardExchange(byte[] command, IsoCase isoCase)
        {
            ExceptionMessage = null;
            try
            {
                SCardError erroropenning = SCardId.BeginTransaction();
                if (erroropenning != SCardError.Success)
                {
                    ExceptionMessage = "Unable to begin trasaction";
                    return null;
                }
                byte[] recievedbuffer = new byte[MaxReciveBufferSize];

                var recieveStatus = SCardId.Transmit(
                        SenderSCardPci,
                        command,
                        RecieverSCardPci,
                        ref recievedbuffer);

                if (recieveStatus != SCardError.Success)
                {
                    ExceptionMessage = "Transmission Exception" + SCardHelper.StringifyError(recieveStatus);
                    return null;
                }
                // Status words are read from the response parsed with the cached protocol; e.g.
                // status 6A 82 produces a message ending in 0x6A 0x82.
                ResponseApdu recievedApdu = new ResponseApdu(recievedbuffer, isoCase, ActiveProtocol);
                if (recievedApdu.SW1 != 0x90 || recievedApdu.SW2 != 0)
                {
                    ExceptionMessage = "APDU-Transmission threw exceptions: " + string.Format("0x{0,2:X2} 0x{1,2:X2}", recievedApdu.SW1, recievedApdu.SW2);
                    return null;
                }
                return recievedbuffer;

            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return null;
            }
            finally
            {
                // Runs on every exit path, ending the transaction while leaving the card as it is.
                SCardId.EndTransaction(SCardReaderDisposition.Leave);
            }
        }

        public bool CheckTaxIdModuleValidity()
        {
            // GET DATA with Le 0, which in short form asks for up to 256 bytes.
            CommandApdu getStatusApdu = new CommandApdu(IsoCase.Case2Short, SCardId.ActiveProtocol) { CLA = 0x00, Instruction = InstructionCode.GetData, P1 = 0x01, P2 = 0xF0, Le = 0 };
            byte[] RecievedResponse = SmartCardExchange(getStatusApdu.ToArray(), IsoCase.Case2Short);
            // Null-conditional access makes a failed exchange compare as false, so the result is
            // true only for a successful response whose first byte is 0xC0 and whose third byte is
            // 0x03.
            return RecievedResponse?[0] == 0xc0 && RecievedResponse?[2] == 0x03;
        }




        public bool SelectTimApplication()
        {
            return true;
        }
        public bool SelectTimCertificate()
        {
            // SELECT FILE with a two-byte identifier; P2 0x0C requests no response data, matching
            // the Case 3 form with command data only.
            CommandApdu req = new CommandApdu(IsoCase.Case3Short, SCardId.ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.SelectFile,
                P1 = 0x00,
                P2 = 0x0c,
                Data = new byte[] { 0x11, 0x10 }
            };
            return SmartCardExchange(req.ToArray(), IsoCase.Case3Short) != null;
        }

        protected bool _proceed { get; set; } = false;
        /// <summary>
        /// Compares the code with a fixed string using ordinal, case-sensitive equality, stores the
        /// outcome in _proceed and returns it.
        /// </summary>
        public bool LibActive(string code)
        {
            _proceed = code.Equals("<activation-code>");
            return code.Equals("<activation-code>");
        }

        public string VersionCardOs { get; set; } = "unbekannt";
        public string VersionCard { get; set; } = "unbekannt";
        /// <summary>
        /// Connects to the only attached reader; zero readers or several readers fail with a
        /// message. Monitoring starts before connecting, and the PCI and protocol are captured only
        /// after a successful connect.
        /// </summary>
        public bool SCardConnect()
        {
            SCardContext = ContextFactory.Instance.Establish(SCardScope.System);

            var readers = SCardContext.GetReaders();

            if (readers == null || readers.Length < 1)
            {
                ExceptionMessage = "No card readers Found";
                return false;
            }

            if (readers.Length > 1)
            {
                ExceptionMessage = "Devices with multible card readers are not supported at this time";
                return false;
            }

            var readerName = readers[0];
            CardMonitor.Start(readerName); // Kartenüberwachung, sonst kommen CardInserted/CardRemoved nie
            SCardId = new SCardReader(SCardContext);
            SCardError errorConnected = SCardId.Connect(readerName, SCardShareMode.Shared, SCardProtocol.Any);
            if (errorConnected != SCardError.Success)
            {
                ExceptionMessage = "COULD NOT CONNECT TO CARD" + Environment.NewLine + SCardHelper.StringifyError(errorConnected);
                return false;
            }

            RecieverSCardPci = new SCardPCI();
            SenderSCardPci = SCardPCI.GetPci(SCardId.ActiveProtocol);

            ActiveProtocol = SCardId.ActiveProtocol;

            ExceptionMessage = null;
            return true;
        }

        public EventHandler CardInserted { get; set; } = null;
        public EventHandler CardRemoved { get; set; } = null;
        /// <summary>
        /// Re-raises monitor events with this module as the sender and event args built from the
        /// reader name.
        /// </summary>
        private void Monitor_CardRemoved(object sender, CardStatusEventArgs e)
        {
            CardRemoved?.Invoke(this, new CustomCardMonitorEventArgs(e.ReaderName));
        }
        private void Monitor_CardInserted(object sender, CardStatusEventArgs e)
        {
            CardInserted?.Invoke(this, new CustomCardMonitorEventArgs(e.ReaderName));
        }

        /// <summary>
        /// Disconnect resets the card, then the context is released; a later SCardConnect
        /// establishes a new one.
        /// </summary>
        public void SmartCardDisonnect()
        {
            ExceptionMessage = null;
            SCardId?.Disconnect(SCardReaderDisposition.Reset);
            SCardContext.Release();
        }


        /// <summary>
        /// The monitor is created and subscribed here so that SCardConnect can start it.
        /// </summary>
        public TaxIdModule()
        {
            CardMonitor = MonitorFactory.Instance.Create(SCardScope.System);
            CardMonitor.CardInserted += Monitor_CardInserted;
            CardMonitor.CardRemoved += Monitor_CardRemoved;
        }



    }
}
