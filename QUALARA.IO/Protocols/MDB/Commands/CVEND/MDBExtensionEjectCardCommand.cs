/*
 * Builds the frame that asks the cashless device to eject the card from one reader, with a
 * timeout, and records a readable trace of each byte. The reader number and the timeout in
 * milliseconds are fixed at construction. The timeout is turned into 100 ms units only inside
 * ToByteArray, which also clears and refills the trace, so GetTrace describes the frame only after
 * a build. The response type reported is MDBExtensionEjectCardResponse.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionEjectCardCommand : IMDBCommand
    {
        #region Konstanten & Attribute

        private static readonly byte Tag = 0x07;

        private MDBConfiguration _mdbConfig;
        private byte _readerDevice;
        /// <summary>
        /// Held in milliseconds; converted to 100 ms steps only when the frame is built.
        /// </summary>
        private UInt16 _ejectTimeoutMs;
        private StringBuilder _trace;

        #endregion

        #region Konstuktor

        public MDBExtensionEjectCardCommand(byte readerDevice, UInt16 ejectTimeoutMs)
        {
            this._mdbConfig = AppConfig.getInstance().MDBConfiguration;
            this._readerDevice = readerDevice;
            this._ejectTimeoutMs = ejectTimeoutMs;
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
            return MDBExtensionEjectCardCommand.Tag;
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
            // Counts the four bytes after it: class, code, reader and timeout.
            this._trace.Append("04: ").Append("Command Length\n");
            cmd.Add((byte)0x04);
            this._trace.Append("05: ").Append("Command Class\n");
            cmd.Add((byte)0x05);
            this._trace.Append("06: ").Append("Command Code - Eject Card\n");
            cmd.Add((byte)0x06);

            this._trace.Append(this._readerDevice.ToString("X2")).Append(": Reader Device\n");
            cmd.Add(this._readerDevice);
            // Integer division truncates, e.g. 250 ms becomes 2 (200 ms) and anything under 100 ms
            // becomes 0. The byte cast keeps only the low eight bits, so from 25600 ms up the
            // value wraps, e.g. 30000 ms gives 300 and is sent as 0x2C.
            Byte ejectTimeout_100ms = (byte)(this._ejectTimeoutMs / 100);
            this._trace.Append(ejectTimeout_100ms.ToString("X2")).Append(": Eject Card Timeout (* 100ms)\n");
            cmd.Add(ejectTimeout_100ms);

            return cmd.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBExtensionEjectCardResponse);
        }

        #endregion

        #region Eigenschaften

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion
    }
}
