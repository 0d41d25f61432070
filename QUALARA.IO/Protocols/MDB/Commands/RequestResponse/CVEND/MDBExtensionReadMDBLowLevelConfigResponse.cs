/*
 * Recognises and decodes the low-level section of the MDB configuration from a diagnostic reply.
 * Parse takes frames longer than six bytes that start with FF, carry command A1 43 and have
 * section byte 0 at offset 5; anything else returns null. The constructor starts MDBLowLevelConfig
 * from its defaults and reads the big-endian result code from bytes 3 and 4. Only when that code
 * is zero does it decode the cashless address, three four-byte timing values and two flags, each
 * one only if the frame reaches that field's last byte. Every decoded value is echoed into the
 * trace.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND
{
    public class MDBExtensionReadMDBLowLevelConfigResponse : MDBDiagnosticResponse
    {
        #region Parse

        private static readonly byte Tag = 0xFF;

        private StringBuilder _trace;

        public static MDBExtensionReadMDBLowLevelConfigResponse Parse(byte[] response)
        {
            // Section byte 0 at offset 5 is what sets this reply apart from the state-machine (1)
            // and application (2) replies that share A1 43.
            if (response.Length > 6 && response[0] == Tag
                && response[1] == 0xA1 && response[2] == 0x43
                && response[5] == 0)
                return new MDBExtensionReadMDBLowLevelConfigResponse(response);

            return null;
        }

        #endregion

        #region Implementation of MDBDiagnosticResponse

        public override string GetTrace()
        {
            return _trace.ToString();
        }

        public override byte GetTag()
        {
            return Tag;
        }

        #endregion

        public MDBLowLevelConfiguration MDBLowLevelConfig { get; private set; }

        private MDBExtensionReadMDBLowLevelConfigResponse(byte[] response)
        {
            MDBLowLevelConfig = new MDBLowLevelConfiguration();
            MDBLowLevelConfig.SetDefault();

            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n");
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - Read MDB Config\n");
            ErrorCode = (ushort)((response[3] << 8) | response[4]);
            _trace.Append(ErrorCode.ToString("X2"));
            if (ErrorCode == 0)
            {
                _trace.Append(": Result Code(succesfull)\n");
            }
            else
            {
                _trace.Append(": Result Code(failed)\n");
            }

            _trace.Append("00: ").Append("Low Level Config\n");
            // A non-zero result code leaves every low-level setting at its default.
            if (ErrorCode != 0)
                return;

            if (response.Length > 6)
            {
                MDBLowLevelConfig.CashlessAddress = response[6];
                _trace.Append(response[6].ToString("X2")).Append(": Cashless Address\n");
            }

            if (response.Length > 10)
            {
                // Each timing value is four big-endian bytes (offsets 7–10, 11–14 and 15–18); for
                // example, 00 00 00 64 gives 100. A full frame needs 21 bytes to reach the last
                // flag at offset 20.
                MDBLowLevelConfig.MasterTimeout =
                    (response[7] << 24) |
                    (response[8] << 16) |
                    (response[9] << 8) |
                    (response[10]);
                _trace.Append(MDBLowLevelConfig.MasterTimeout.ToString("X8")).Append(": Master Timeout\n");
            }

            if (response.Length > 14)
            {
                MDBLowLevelConfig.InterbyteTimeout =
                    (response[11] << 24) |
                    (response[12] << 16) |
                    (response[13] << 8) |
                    (response[14]);
                _trace.Append(MDBLowLevelConfig.InterbyteTimeout.ToString("X8")).Append(": Interbyte Timeout\n");
            }

            if (response.Length > 18)
            {
                MDBLowLevelConfig.PollIdleInterval =
                    (response[15] << 24) |
                    (response[16] << 16) |
                    (response[17] << 8) |
                    (response[18]);
                _trace.Append(MDBLowLevelConfig.PollIdleInterval.ToString("X8")).Append(": PollIdle Interval\n");
            }

            if (response.Length > 19)
            {
                // Any non-zero byte turns the flag on; the flag at offset 20 is read the same way.
                MDBLowLevelConfig.AnswerPollDuringStartup = (response[19] > 0) ? true : false;
                _trace.Append(response[19].ToString("X2")).Append(": Answer Poll During Startup\n");
            }

            if (response.Length > 20)
            {
                MDBLowLevelConfig.SuppressJustResetAfterWake = (response[20] > 0) ? true : false;
                _trace.Append(response[20].ToString("X2")).Append(": Suppress Just Reset After Wake\n");
            }
        }
    }
}
