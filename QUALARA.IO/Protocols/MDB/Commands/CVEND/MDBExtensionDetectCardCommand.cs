/*
 * Builds the byte frame that asks the cashless device to detect a card in one reader, and records
 * a readable trace of that frame as it goes. The constructor stores the configuration, the reader
 * number and a flag that picks one of two command codes. ToByteArray writes the frame and refills
 * the trace in the same pass, so GetTrace shows only its header line until a frame has been built.
 * The driving code gets true from IsWaitForSent and MDBExtensionDetectCardResponse from
 * IsWaitForResponse.
 */
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionDetectCardCommand : IMDBCommand
    {
        #region Konstanten & Attribute

        private static readonly byte Tag = 0x07;

        /// <summary>
        /// Captured once in the constructor; CashlessAddress is read from this object again on
        /// every ToByteArray call.
        /// </summary>
        private MDBConfiguration _mdbConfig;
        private byte _readerDevice;
        /// <summary>
        /// Defaults to true, which selects command code 0x10; false selects 0x01.
        /// </summary>
        private Boolean _isExtended;
        private StringBuilder _trace;

        #endregion

        #region Konstuktor

        public MDBExtensionDetectCardCommand(byte readerDevice, Boolean isExtended = true)
        {
            this._mdbConfig = AppConfig.getInstance().MDBConfiguration;
            this._readerDevice = readerDevice;
            this._isExtended = isExtended;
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
            return MDBExtensionDetectCardCommand.Tag;
        }

        public byte[] ToByteArray()
        {
            // Clearing first stops repeated calls from stacking the traces of earlier frames.
            this._trace.Clear();

            List<byte> cmd = new List<byte>();

            this._trace.Append("Cashless Address: " + this._mdbConfig.CashlessAddress.ToString("X2") + "\n");
            // OR merges the tag into the address byte, e.g. an address of 0x10 gives 0x17; any low
            // bits already set in the address stay set.
            cmd.Add((byte)(this._mdbConfig.CashlessAddress | this.GetTag()));
            this._trace.Append("FF: ").Append("Diagnostics\n");
            cmd.Add((byte)0xFF);
            // The length byte counts the three bytes after it (class, code, reader), so adding a
            // field means raising this value.
            this._trace.Append("03: ").Append("Command Length\n");
            cmd.Add((byte)0x03);
            this._trace.Append("05: ").Append("Command Class\n");
            cmd.Add((byte)0x05);
            if (this._isExtended)
            {
                cmd.Add((byte)0x10);
                this._trace.Append("10: ").Append("Command Code - Detect Card extended\n");
            }
            else
            {
                cmd.Add((byte)0x01);
                this._trace.Append("01: ").Append("Command Code - Detect Card\n");
            }
            this._trace.Append(this._readerDevice.ToString("X2")).Append(": Reader Device\n");
            cmd.Add(this._readerDevice);

            return cmd.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBExtensionDetectCardResponse);
        }

        #endregion

        #region Eigenschaften

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion
    }
}
