/*
 * Builds an MDB diagnostic frame that switches external reader support on or off, according to the
 * bool given to the constructor. ToByteArray writes the cashless address ORed with tag 0x07, the
 * FF marker, command A1 4C and one flag byte. Each byte is logged into the trace that GetTrace
 * returns under its tag header. Replies are expected as MDBDiagnosticResponse.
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
    public class MDBExtensionEnableExternalReaderCommand : IMDBCommand
    {
        private Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private StringBuilder _trace;
        private bool _enable;

        /// <summary>
        /// The flag is fixed for the life of the instance, so the other setting needs a new command
        /// object.
        /// </summary>
        public MDBExtensionEnableExternalReaderCommand(bool enable)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _trace = new StringBuilder();
            _enable = enable;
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

            _trace.Append("A14C: ").Append("Enable External Reader Config\n");
            bytes.Add(0xA1);
            bytes.Add(0x4C);

            // With address 0x10, enabling gives 17 FF A1 4C 01 and disabling gives 17 FF A1 4C 00.
            bytes.Add(_enable ? (byte)0x01 : (byte)0x00);
            if (_enable)
            {
                _trace.Append("01: Enable\n");
            }
            else
            {
                _trace.Append("01: Disable\n");
            }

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
