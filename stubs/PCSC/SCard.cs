// Stand-in für pcsc-sharp (Namespace PCSC, PCSC.Utils): Kontext, Leser, Übertragung.
// Statt des PC/SC-Dienstes (pcscd/winscard) steht jeder Leser für ein Gerät am TCP-Port, das die Karte spielt
// (z. B. stubs/InsikaTim). Die Leser kommen aus der Umgebungsvariable PCSC_READERS: "Name=host:port[;Name=host:port]".
// Ein Rahmen auf der Leitung: 2 Byte Länge (big endian) + Bytes; die Antwort der Karte endet mit SW1 SW2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace PCSC
{
    public enum SCardScope { User = 0, Terminal = 1, System = 2 }
    public enum SCardShareMode { Exclusive = 1, Shared = 2, Direct = 3 }
    public enum SCardReaderDisposition { Leave = 0, Reset = 1, Unpower = 2, Eject = 3 }

    [Flags]
    public enum SCardProtocol { Unset = 0, T0 = 1, T1 = 2, Raw = 4, Any = T0 | T1 }

    public enum SCardError
    {
        Success = 0,
        InvalidHandle,
        InvalidParameter,
        InsufficientBuffer,
        NoReadersAvailable,
        UnknownReader,
        NoSmartcard,
        RemovedCard,
        CommunicationError,
        NotTransacted,
        SharingViolation
    }

    public interface ISCardContext : IDisposable
    {
        string[] GetReaders();
        void Release();
    }

    public class ContextFactory
    {
        public static ContextFactory Instance { get; } = new ContextFactory();

        public ISCardContext Establish(SCardScope scope)
        {
            return new SCardContext();
        }
    }

    /// <summary>Leser aus PCSC_READERS (Name → Adresse des Geräts).</summary>
    public class SCardContext : ISCardContext
    {
        internal static Dictionary<string, string> ReadReaderSetting()
        {
            var readers = new Dictionary<string, string>();
            string setting = Environment.GetEnvironmentVariable("PCSC_READERS") ?? "";
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.LastIndexOf('=');
                if (eq > 0)
                    readers[entry.Substring(0, eq).Trim()] = entry.Substring(eq + 1).Trim();
            }
            return readers;
        }

        internal Dictionary<string, string> Readers { get; private set; } = ReadReaderSetting();

        public string[] GetReaders()
        {
            var names = new string[Readers.Count];
            Readers.Keys.CopyTo(names, 0);
            return names;
        }

        public void Release()
        {
            Readers = new Dictionary<string, string>();
        }

        public void Dispose()
        {
            Release();
        }

        /// <summary>Öffnet die Leitung zum Gerät; null, wenn keine Karte antwortet.</summary>
        internal static TcpClient Open(string address, int timeoutMs)
        {
            int colon = address.LastIndexOf(':');
            var client = new TcpClient();
            try
            {
                if (!client.ConnectAsync(address.Substring(0, colon), int.Parse(address.Substring(colon + 1))).Wait(timeoutMs))
                {
                    client.Close();
                    return null;
                }
                return client;
            }
            catch (Exception)
            {
                client.Close();
                return null;
            }
        }
    }

    /// <summary>Protokoll-Kontrollinformation (SCARD_IO_REQUEST).</summary>
    public class SCardPCI
    {
        public SCardProtocol Protocol { get; set; } = SCardProtocol.Unset;

        public static IntPtr GetPci(SCardProtocol protocol)
        {
            return new IntPtr((int)protocol);
        }
    }

    public class SCardReader
    {
        private readonly ISCardContext context;
        private TcpClient card;
        private bool inTransaction;

        public SCardReader(ISCardContext context)
        {
            this.context = context;
        }

        public SCardProtocol ActiveProtocol { get; private set; } = SCardProtocol.Unset;

        public SCardError Connect(string readerName, SCardShareMode mode, SCardProtocol preferredProtocols)
        {
            var readers = (context as SCardContext)?.Readers;
            if (readers == null || !readers.TryGetValue(readerName, out string address))
                return SCardError.UnknownReader;
            card = SCardContext.Open(address, 2000);
            if (card == null)
                return SCardError.NoSmartcard;
            // Die Karte spricht T=1; T=0 nur, wenn ausdrücklich nur T=0 verlangt wird
            ActiveProtocol = preferredProtocols == SCardProtocol.T0 ? SCardProtocol.T0 : SCardProtocol.T1;
            return SCardError.Success;
        }

        public SCardError BeginTransaction()
        {
            if (card == null)
                return SCardError.InvalidHandle;
            if (inTransaction)
                return SCardError.SharingViolation;
            inTransaction = true;
            return SCardError.Success;
        }

        public SCardError EndTransaction(SCardReaderDisposition disposition)
        {
            if (!inTransaction)
                return SCardError.NotTransacted;
            inTransaction = false;
            return SCardError.Success;
        }

        /// <summary>Sendet eine APDU und liefert die Antwort (Daten + SW1 SW2); der Puffer wird auf die Antwortlänge gekürzt.</summary>
        public SCardError Transmit(IntPtr sendPci, byte[] sendBuffer, SCardPCI receivePci, ref byte[] receiveBuffer)
        {
            if (card == null)
                return SCardError.InvalidHandle;
            if (sendBuffer == null || sendBuffer.Length < 4 || sendBuffer.Length > 0xFFFF || receiveBuffer == null)
                return SCardError.InvalidParameter;
            byte[] response;
            try
            {
                NetworkStream stream = card.GetStream();
                stream.Write(new[] { (byte)(sendBuffer.Length >> 8), (byte)sendBuffer.Length }, 0, 2);
                stream.Write(sendBuffer, 0, sendBuffer.Length);
                byte[] head = ReadExactly(stream, 2);
                response = ReadExactly(stream, (head[0] << 8) | head[1]);
            }
            catch (IOException)
            {
                return SCardError.RemovedCard;
            }
            if (response.Length > receiveBuffer.Length)
                return SCardError.InsufficientBuffer;
            Array.Resize(ref receiveBuffer, response.Length);
            Array.Copy(response, receiveBuffer, response.Length);
            if (receivePci != null)
                receivePci.Protocol = ActiveProtocol;
            return SCardError.Success;
        }

        public SCardError Disconnect(SCardReaderDisposition disposition)
        {
            if (card == null)
                return SCardError.InvalidHandle;
            card.Close();
            card = null;
            inTransaction = false;
            ActiveProtocol = SCardProtocol.Unset;
            return SCardError.Success;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new IOException("Karte antwortet nicht mehr");
                read += n;
            }
            return buffer;
        }
    }
}

namespace PCSC.Utils
{
    public static class SCardHelper
    {
        public static string StringifyError(SCardError error)
        {
            switch (error)
            {
                case SCardError.Success: return "No error.";
                case SCardError.NoReadersAvailable: return "Cannot find a smart card reader.";
                case SCardError.UnknownReader: return "The specified reader name is not recognized.";
                case SCardError.NoSmartcard: return "The operation requires a smart card, but no smart card is currently in the device.";
                case SCardError.RemovedCard: return "The smart card has been removed.";
                case SCardError.InsufficientBuffer: return "The data buffer to receive returned data is too small.";
                case SCardError.NotTransacted: return "An attempt was made to end a non-existent transaction.";
                default: return error.ToString();
            }
        }
    }
}
