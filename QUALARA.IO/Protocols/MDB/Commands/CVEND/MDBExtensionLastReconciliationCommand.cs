/*
 * Builds the frame that requests the last reconciliation. It has four parts: the address and tag,
 * 0xFF, the code A0 03, then twelve reserved bytes and twelve bytes of local date and time. The
 * timestamp is taken when ToByteArray runs, not at construction, so two builds in different
 * minutes give different frames. Each build clears and refills the trace, and
 * MDBDiagnosticResponse is reported as the response type.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionLastReconciliationCommand : IMDBCommand
    {
        #region Konstanten & Attribute

        private static readonly byte Tag = 0x07;

        private MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        #endregion

        #region Konstuktor

        public MDBExtensionLastReconciliationCommand()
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
            return MDBExtensionLastReconciliationCommand.Tag;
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
            // Same layout as the reconciliation command except for the second code byte, 03 here
            // and 00 there.
            this._trace.Append("A003: ").Append("Last Reconciliation\n");
            cmd.Add((byte)0xA0);
            cmd.Add((byte)0x03);

            // RFU
            byte[] temp = new byte[12];
            // All twelve reserved bytes are set to 0x31 rather than left at the array default of
            // zero.
            for (int x = 0; x < temp.Length; x++)
            {
                temp[x] = 0x31;
            }
            cmd.AddRange(temp);
            this._trace.Append("RFU: ").Append(Util.ConvertToHexString(temp)).Append("\n");

            // VMC-Info
            Encoding w1252 = Encoding.GetEncoding("ISO-8859-1");
            // The format gives exactly 12 digits: a four-digit year, then two digits each for
            // month, day, hour and minute, in local time. ISO-8859-1 turns each digit into one
            // byte, so this part adds 12 bytes and the frame totals 1+1+2+12+12 = 28.
            string dateInfo = DateTime.Now.ToString("yyyyMMddHHmm");
            byte[] dateBytes = w1252.GetBytes(dateInfo);
            cmd.AddRange(dateBytes);
            this._trace.Append("VMC-Info: ").Append(Util.ConvertToHexString(dateBytes)).Append(" (").Append(dateInfo).Append(")\n");

            return cmd.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBDiagnosticResponse);
        }

        #endregion

        #region Eigenschaften

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion
    }
}
