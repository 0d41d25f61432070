/*
 * Builds the frame that sets the host connection: a host IP address, a port and a config byte
 * whose low two bits the trace names. The constructor only stores the values. ToByteArray appends
 * them after the code A1 49 in the order IP, port, config byte, and rebuilds the trace in the same
 * pass. The response type reported is MDBDiagnosticResponse.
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
    public class MDBExtensionSetHostConfigCommand : IMDBCommand
    {
        #region Konstanten & Attribute

        private static readonly byte Tag = 0x07;

        private MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        /// <summary>
        /// Appended as given, with no length check; its length alone decides how many bytes the
        /// frame carries for the address.
        /// </summary>
        private byte[] _hostIpAddr;
        /// <summary>
        /// Sent in the byte order the caller supplies; nothing here converts a number into bytes.
        /// </summary>
        private byte[] _hostPort;
        private byte _configByte;

        #endregion

        #region Konstuktor

        public MDBExtensionSetHostConfigCommand(byte[] hostIpAddr, byte[] hostPort, byte configByte)
        {
            this._mdbConfig = AppConfig.getInstance().MDBConfiguration;
            this._hostIpAddr = hostIpAddr;
            this._hostPort = hostPort;
            this._configByte = configByte;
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
            return MDBExtensionSetHostConfigCommand.Tag;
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
            this._trace.Append("A149: ").Append("Set Host Config\n");
            cmd.Add((byte)0xA1);
            cmd.Add((byte)0x49);
            this._trace.Append("IP: ").Append(Util.ConvertToHexString(this._hostIpAddr)).Append("\n");
            cmd.AddRange(this._hostIpAddr);
            this._trace.Append("Port: ").Append(Util.ConvertToHexString(this._hostPort)).Append("\n");
            cmd.AddRange(this._hostPort);
            // Only bits 0x01 and 0x02 get names in the trace, e.g. 0x03 traces as "03 [ SSL Msg
            // Framing ]" and 0x00 as "00 [ ]". Other set bits are still sent but not named.
            this._trace.Append("Config Byte: ").Append(this._configByte.ToString("X2")).Append(" [");
            if ((this._configByte & 0x01) == 0x01) this._trace.Append(" SSL");
            if ((this._configByte & 0x02) == 0x02) this._trace.Append(" Msg Framing");
            this._trace.Append(" ]");
            cmd.Add(this._configByte);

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
