/*
 * Builds the MDB frame that asks the cashless device to power off a card reader, and records a
 * readable trace line for each byte. The constructor stores the reader device byte and the MDB
 * configuration. ToByteArray assembles the frame: the cashless address combined with the tag, the
 * FF diagnostics marker, a length byte, command class 05, command code 04 and the reader byte.
 * GetTrace puts a tag header in front of the trace that the last ToByteArray call filled, so the
 * trace is empty until ToByteArray has run. The expected reply type is
 * MDBExtensionCardPowerOffResponse.
 */
using System.Collections.Generic;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Log;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;
using System;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionCardPowerOffCommand : IMDBCommand
    {
        private Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private byte _readerDevice;
        private StringBuilder _trace;

        public MDBExtensionCardPowerOffCommand(byte readerDevice)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _readerDevice = readerDevice;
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
            // The trace is cleared first so that repeated calls replace the earlier lines instead
            // of adding to them.
            _trace.Clear();
            List<byte> bytes = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            // The first byte is the bitwise OR of the configured cashless address and tag 0x07;
            // for example, address 0x10 gives 0x17.
            bytes.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));

            _trace.Append("FF: ").Append("Diagnostics\n");
            bytes.Add(0xFF);

            // The length 03 counts the three bytes that follow it: class, code and reader device.
            _trace.Append("03: ").Append("Length\n");
            bytes.Add(0x03);

            _trace.Append("05: ").Append("Command Class\n");
            bytes.Add(0x05);
            _trace.Append("04: ").Append("Command Code - Power off\n");
            bytes.Add(0x04);
            _trace.Append(_readerDevice.ToString("X2")).Append(": Reader Device\n");
            bytes.Add(_readerDevice);

            return bytes.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBExtensionCardPowerOffResponse);
        }

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion
    }
}
