/*
 * Wraps an APDU for a given reader device inside a diagnostics expansion frame that has a one-byte
 * length field, and records each field in a trace. The reader device and APDU are fixed at
 * construction. ToByteArray produces the frame and refills the trace, and GetTrace puts a header
 * line in front of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.IO.Protocols.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSendAPDUCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        public MDBExtensionSendAPDUCommand(byte readerDevice, byte[] apdu)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            this.ReaderDevice = readerDevice;
            // The array is kept by reference, so later changes to it show up in the next frame.
            this.APDU = apdu;
            _trace = new StringBuilder();
        }

        public string GetTrace()
        {
            StringBuilder trace = new StringBuilder();
            trace.Append(GetTag().ToString("X2")).Append(" EXPANSION - Diagnostics (Extended Functions)\n");
            trace.Append(_trace);
            return trace.ToString();
        }

        public byte ReaderDevice
        {
            get;
            private set;
        }

        public byte[] APDU
        {
            get;
            private set;
        }

        public byte GetTag()
        {
            return Tag;
        }

        public byte[] ToByteArray()
        {
            _trace.Clear();
            List<byte> buffer = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            buffer.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));
            _trace.Append("FF: ").Append("Diagnostics\n");
            buffer.Add((byte)0xFF);
            // The length counts the class byte, the command code and the reader device byte, plus
            // the APDU, so a 4-byte APDU gives 0x07. The byte cast wraps around, so a 253-byte
            // APDU yields 0x00.
            byte len = (byte)(0x03 + APDU.Length);
            _trace.Append(len.ToString("X2")).Append(": Command Length\n");
            buffer.Add(len);
            _trace.Append("05: ").Append("Command Class\n");
            buffer.Add((byte)0x05);
            _trace.Append("03: ").Append("Command Code - Send APDU\n");
            buffer.Add((byte)0x03);
            _trace.Append(ReaderDevice.ToString("X2")).Append(": Reader Device\n");
            buffer.Add(ReaderDevice);

            _trace.Append(QUALARA.Configuration.Util.ConvertToHexString(APDU)).Append(": APDU\n");
            // A 4-byte APDU makes a 10-byte frame.
            buffer.AddRange(APDU);

            return buffer.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            // Unlike the other commands here, this one names MDBExtensionSendAPDUResponse rather
            // than MDBDiagnosticResponse as its expected reply.
            return typeof(MDBExtensionSendAPDUResponse);
        }

        public IMDBRequestResponse MDBResponse { get; set; }
    }
}
