/*
 * Builds a TMS call frame: header A002, date and time fields filled with 0xFF bytes, an optional
 * job ID in decimal text, and zero padding. The job ID is fixed at construction and defaults to 0,
 * which leaves it out of the frame. ToByteArray refills the trace on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionTMSCallCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private int _jobId;
        private StringBuilder _trace;

        public MDBExtensionTMSCallCommand(int jobId = 0)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _jobId = jobId;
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
            _trace.Clear();
            List<byte> buffer = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            buffer.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));
            _trace.Append("FF: ").Append("Diagnostics\n");
            buffer.Add((byte)0xFF);
            _trace.Append("A002: ").Append("TMS Call\n");
            buffer.Add((byte)0xA0);
            buffer.Add((byte)0x02);

            // Date and time are always these fixed 0xFF bytes; no clock value is read.
            byte[] defaultDate = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            byte[] defaultTime = new byte[] { 0xFF, 0xFF, 0xFF };

            _trace.Append("Date: ").Append(QUALARA.Configuration.Util.ConvertToHexString(defaultDate)).Append("\n");
            buffer.AddRange(defaultDate);
            _trace.Append("Time: ").Append(QUALARA.Configuration.Util.ConvertToHexString(defaultTime)).Append("\n");
            buffer.AddRange(defaultTime);
            _trace.Append("Job ID: ").Append(_jobId.ToString()).Append("\n");
            // A job ID of 0 sends no digits at all. Any other value goes out as its decimal text,
            // with a leading minus sign if negative, so 123 adds the three bytes of "123".
            if (_jobId != 0)
            {
                string tempStr = _jobId.ToString();
                byte[] jobIdBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(tempStr);
                _trace.Append("Job ID: ").Append(_jobId.ToString()).Append("\n");
                buffer.AddRange(jobIdBytes);
            }
            // Padding runs until the buffer holds 0x20 - 5 = 27 bytes. The header, date and time
            // take 11 bytes, and the longest job ID text is 11 characters, so the result is always
            // exactly 27 bytes: 16 zeros without a job ID, 13 zeros for "123".
            while (buffer.Count < 0x20 - 5)
            {
                buffer.Add(0x00);
            }

            return buffer.ToArray();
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
    }
}
