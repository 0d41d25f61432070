/*
 * Serializes an MDBLowLevelConfiguration into a 20-byte set-config frame. The frame holds the
 * five-byte header ending in section selector 00, a cashless address byte, three 32-bit timing
 * values sent big-endian, and two flag bytes. The configuration is captured at construction and
 * read inside ToByteArray, which builds the buffer first and then a trace of the same values for
 * GetTrace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSetMDBLowLevelConfigCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private QUALARA.Configuration.App.Sections.MDB.MDBLowLevelConfiguration _mdbLLConfig;
        private StringBuilder _trace;

        public MDBExtensionSetMDBLowLevelConfigCommand(QUALARA.Configuration.App.Sections.MDB.MDBLowLevelConfiguration mdbLLConfig)
        {
            // This application-wide address goes into the frame's first byte, while the address
            // inside the payload comes from the passed configuration, so the two can differ.
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _mdbLLConfig = mdbLLConfig;
            _trace = new StringBuilder();
        }

        public string GetTrace()
        {
            // Before ToByteArray has run, only the header line appears.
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
            _trace.Append("A144: ").Append("Set MDB Config\n");
            buffer.Add((byte)0xA1);
            buffer.Add((byte)0x44);

            _trace.Append("00: ").Append("Low Level Config\n");
            // Selector 00 picks the low-level section of Set MDB Config.
            buffer.Add((byte)0x00);
            buffer.Add(_mdbLLConfig.CashlessAddress);
            // Each 32-bit value goes out high byte first, so 0x000001F4 becomes 00 00 01 F4.
            buffer.Add((byte)((_mdbLLConfig.MasterTimeout >> 24) & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.MasterTimeout >> 16) & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.MasterTimeout >> 8) & 0xFF));
            buffer.Add((byte)(_mdbLLConfig.MasterTimeout & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.InterbyteTimeout >> 24) & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.InterbyteTimeout >> 16) & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.InterbyteTimeout >> 8) & 0xFF));
            buffer.Add((byte)(_mdbLLConfig.InterbyteTimeout & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.PollIdleInterval >> 24) & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.PollIdleInterval >> 16) & 0xFF));
            buffer.Add((byte)((_mdbLLConfig.PollIdleInterval >> 8) & 0xFF));
            buffer.Add((byte)(_mdbLLConfig.PollIdleInterval & 0xFF));
            // Each boolean becomes one byte: 01 for true, 00 for false.
            buffer.Add((byte)(_mdbLLConfig.AnswerPollDuringStartup ? 0x01 : 0x00));
            buffer.Add((byte)(_mdbLLConfig.SuppressJustResetAfterWake ? 0x01 : 0x00));

            // The trace is written after the buffer and prints the timing values as eight hex
            // digits, matching their four bytes on the wire.
            _trace.Append("Cashless Address: ").Append(_mdbLLConfig.CashlessAddress.ToString("X2")).Append("\n");
            _trace.Append("Master Timeout: ").Append(_mdbLLConfig.MasterTimeout.ToString("X8")).Append("\n");
            _trace.Append("Interbyte Timeout: ").Append(_mdbLLConfig.InterbyteTimeout.ToString("X8")).Append("\n");
            _trace.Append("Poll Idle Interval: ").Append(_mdbLLConfig.PollIdleInterval.ToString("X8")).Append("\n");
            _trace.Append("Answer Poll During Startup: ").Append((_mdbLLConfig.AnswerPollDuringStartup ? 0x01 : 0x00).ToString("X2")).Append("\n");
            _trace.Append("Suppress Just Reset After Wake: ").Append((_mdbLLConfig.SuppressJustResetAfterWake ? 0x01 : 0x00).ToString("X2")).Append("\n");

            // Header 5 bytes, address 1, timings 12 and flags 2 make the frame always 20 bytes.
            return buffer.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            // Expects an MDBDiagnosticResponse in reply.
            return typeof(MDBDiagnosticResponse);
        }

        public IMDBRequestResponse MDBResponse { get; set; }
    }
}
