/*
 * Builds the seven-byte frame that sets the power manager's idle loop interval and option byte,
 * and traces both values, splitting the option byte into two nibbles. Both values are fixed at
 * construction. ToByteArray refills the trace each time it builds the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSetPMConfigCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private byte _idleLoopInterval;
        private byte _option;
        private StringBuilder _trace;

        public MDBExtensionSetPMConfigCommand(byte idleLoopInterval, byte option)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _idleLoopInterval = idleLoopInterval;
            _option = option;
            _trace = new StringBuilder();
        }

        public string GetTrace()
        {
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
            _trace.Append("A142: ").Append("Set Power Manager Config\n");
            buffer.Add((byte)0xA1);
            buffer.Add((byte)0x42);
            // Both bytes are sent as given, with no range check.
            buffer.Add(_idleLoopInterval);
            buffer.Add(_option);

            // The interval is traced in hex and in decimal seconds, so 0x1E prints as "1E (30
            // sec)".
            _trace.Append("Idleloop Interval: ").Append(_idleLoopInterval.ToString("X2")).Append(" (" + _idleLoopInterval.ToString()).Append(" sec)\n");
            // For the trace the option byte splits into high and low nibbles, printed in decimal:
            // 0x35 shows wakeup bitmap 3 and sleep requests 5.
            _trace.Append("Wakeup bitmap: ").Append(((_option >> 4) & 0x0F).ToString());
            _trace.Append("; Sleep requests: ").Append((_option & 0x0F).ToString());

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
