/*
 * Builds the frame that sets the network settings of one interface, holding an IP address, mask,
 * gateway, DNS server and interface number. The constructor only stores the arrays. ToByteArray
 * works out a DHCP flag from the IP address, writes the trace and appends the fields in a fixed
 * order. Each build clears the trace first, and MDBDiagnosticResponse is reported as the response
 * type.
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
    public class MDBExtensionNetworkConfigCommand : IMDBCommand
    {
        #region Konstanten & Attribute

        private static readonly byte Tag = 0x07;

        private MDBConfiguration _mdbConfig;
        private StringBuilder _trace;
        private byte _interfaceNum;
        /// <summary>
        /// Appended as given, with no length check; the DHCP test reads indexes 0 to 3 of _ipAddr,
        /// so it must hold at least four bytes.
        /// </summary>
        private byte[] _ipAddr, _mask, _gateway, _dns;

        #endregion

        #region Konstuktor

        /// <summary>
        /// The arrays are stored by reference, so changes the caller makes to them before
        /// ToByteArray show up in the frame.
        /// </summary>
        public MDBExtensionNetworkConfigCommand(byte inerfaceNum, byte[] ipAddr, byte[] mask, byte[] gateway, byte[] dns)
        {
            this._mdbConfig = AppConfig.getInstance().MDBConfiguration;
            this._trace = new StringBuilder();
            this._interfaceNum = inerfaceNum;
            this._ipAddr = ipAddr;
            this._mask = mask;
            this._gateway = gateway;
            this._dns = dns;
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
            return MDBExtensionNetworkConfigCommand.Tag;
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
            this._trace.Append("A145: ").Append("Configure IP-Address\n");
            cmd.Add((byte)0xA1);
            cmd.Add((byte)0x45);

            // An all-zero address sets the DHCP byte to 01; any non-zero byte among the first four
            // gives 00. The IP bytes are still sent in full either way.
            if (this._ipAddr[0] == 0 && this._ipAddr[1] == 0 && this._ipAddr[2] == 0 && this._ipAddr[3] == 0)
            {
                this._trace.Append("DHCP: ").Append("01\n");
                cmd.Add((byte)0x01);
            }
            else
            {
                this._trace.Append("DHCP: ").Append("00\n");
                cmd.Add((byte)0x00);
            }

            // The trace lists the fields in the same order as the appends below, with the
            // interface number last.
            this._trace.Append("IP: ").Append(Util.ConvertToHexString(this._ipAddr)).Append("\n");
            this._trace.Append("Mask: ").Append(Util.ConvertToHexString(this._mask)).Append("\n");
            this._trace.Append("Gateway: ").Append(Util.ConvertToHexString(this._gateway)).Append("\n");
            this._trace.Append("DNS: ").Append(Util.ConvertToHexString(this._dns)).Append("\n");
            this._trace.Append("Interface: ").Append(this._interfaceNum.ToString("X2")).Append("\n");

            // Layout after A1 45 is the DHCP flag, the four arrays and the interface byte; with
            // four-byte arrays the frame is 1+1+2+1+16+1 = 22 bytes.
            cmd.AddRange(this._ipAddr);
            cmd.AddRange(this._mask);
            cmd.AddRange(this._gateway);
            cmd.AddRange(this._dns);
            cmd.Add(this._interfaceNum);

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
