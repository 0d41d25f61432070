/*
 * Builds a fixed MDB diagnostic frame that asks the device to show its system configuration. The
 * frame takes no parameters; only the configured cashless address changes its bytes. ToByteArray
 * writes the address ORed with tag 0x07, the FF diagnostics marker, command A1 4B and a single 01
 * byte that the trace labels as a timeout in seconds, and logs each byte. GetTrace puts the tag
 * header in front of that trace. Replies are expected as MDBDiagnosticResponse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Log;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionDisplaySystemConfigCommand : IMDBCommand
    {
        private Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        public MDBExtensionDisplaySystemConfigCommand()
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _trace = new StringBuilder();
        }

        #region Implementation of IMDBCommand

        public string GetTrace()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetTag().ToString("X2")).Append(" EXPANSION - Diagnostics (Extended Functions)\n");
            sb.Append(_trace);
            return sb.ToString();
        }

        private static readonly byte Tag = 0x07;

        public byte GetTag()
        {
            return Tag;
        }

        public byte[] ToByteArray()
        {
            _trace.Clear();
            List<byte> bytes = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            bytes.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));

            _trace.Append("FF: ").Append("Diagnostics\n");
            bytes.Add(0xFF);

            _trace.Append("A14B: ").Append("Display System Config\n");
            bytes.Add(0xA1);
            bytes.Add(0x4B);

            // With cashless address 0x10 the complete frame is 17 FF A1 4B 01.
            _trace.Append("01: ").Append("Timeout (sec)\n");
            bytes.Add(0x01);

            return bytes.ToArray();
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

        #endregion
    }
}
