/*
 * Builds the set-TID frame, sending the terminal ID as its hexadecimal text in ISO-8859-1 rather
 * than as raw bytes, and records that text in a trace. The TID array is taken at construction and
 * converted on each ToByteArray call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSetTIDCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private byte[] _tid;
        private StringBuilder _trace;

        public MDBExtensionSetTIDCommand(byte[] tid)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _tid = tid;
            _trace = new StringBuilder();
        }

        public string GetTrace()
        {
            StringBuilder trace = new StringBuilder();
            trace.Append(GetTag().ToString("X2")).Append(" EXPANSION - Diagnostics (Extended Functions)\n");
            trace.Append(_trace);
            return trace.ToString();
        }

        public byte GetTag()
        {
            return Tag;
        }

        public byte[] ToByteArray()
        {
            // Cleared first so repeated calls do not pile up trace text.
            _trace.Clear();
            List<byte> buffer = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            buffer.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));
            _trace.Append("FF: ").Append("Diagnostics\n");
            buffer.Add((byte)0xFF);
            _trace.Append("A102: ").Append("Set TID\n");
            buffer.Add((byte)0xA1);
            buffer.Add((byte)0x02);
            // BitConverter.ToString writes uppercase hex pairs joined by dashes; removing the
            // dashes leaves two characters per byte, so {0x12, 0xAB} becomes "12AB".
            string tidString = BitConverter.ToString(_tid).Replace("-", "");
            // Each hex character encodes to one byte, so an n-byte TID adds 2n bytes, and no
            // length byte is written before them.
            byte[] tidStringBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(tidString);
            _trace.Append("TID: ").Append(tidString).Append("\n");
            buffer.AddRange(tidStringBytes);

            return buffer.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBDiagnosticResponse);
        }

        public IMDBRequestResponse MDBResponse { get; set; }
    }
}
