/*
 * Builds a five-byte frame that reads one configuration block. It sends the code A1 43 followed by
 * selector 01, which the trace labels statemachine config. ToByteArray clears and rebuilds the
 * trace on each call, so GetTrace describes the frame only after a build. The response type
 * reported is MDBExtensionReadMDBStatemachineConfigResponse.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionReadMDBStatemachineConfigCommand : IMDBCommand
    {
        #region Konstanten & Attribute

        private static readonly byte Tag = 0x07;

        private MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        #endregion

        #region Konstuktor

        public MDBExtensionReadMDBStatemachineConfigCommand()
        {
            this._mdbConfig = AppConfig.getInstance().MDBConfiguration;
            this._trace = new StringBuilder();
        }

        #endregion

        #region Methoden

        public string GetTrace()
        {
            StringBuilder sB = new StringBuilder();
            sB.Append(this.GetTag().ToString("X2")).Append(" EXPANSION - Diagnostics (Extended Functions)\n");
            sB.Append(this._trace);

            return sB.ToString();
        }

        public byte GetTag()
        {
            return MDBExtensionReadMDBStatemachineConfigCommand.Tag;
        }

        public byte[] ToByteArray()
        {
            this._trace.Clear();

            List<byte> cmd = new List<byte>();

            this._trace.Append("Cashless Address: " + this._mdbConfig.CashlessAddress.ToString("X2") + "\n");
            // CashlessAddress OR 0x07, e.g. an address of 0x10 gives 0x17.
            cmd.Add((byte)(this._mdbConfig.CashlessAddress | this.GetTag()));
            this._trace.Append("FF: ").Append("Diagnostics\n");
            cmd.Add((byte)0xFF);
            // A1 43 is shared with the low-level and application read commands; only the selector
            // byte after it differs: 00, 01 or 02.
            this._trace.Append("A143: ").Append("Read MDB Config\n");
            cmd.Add((byte)0xA1);
            cmd.Add((byte)0x43);
            this._trace.Append("01: ").Append("Statemachine Config\n");
            // Selector 01 is what makes this the state-machine read; changing it also means
            // changing the response type below to match.
            cmd.Add((byte)0x01);

            return cmd.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBExtensionReadMDBStatemachineConfigResponse);
        }

        #endregion

        #region Eigenschaften

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion
    }
}
