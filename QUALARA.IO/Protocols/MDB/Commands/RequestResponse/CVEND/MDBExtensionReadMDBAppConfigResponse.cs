/*
 * Recognises and decodes a diagnostic reply that carries the application section of the MDB
 * configuration. Parse accepts a frame only if it is longer than six bytes, starts with FF,
 * carries command A1 43 and has section byte 2 at offset 5; any other frame gets null, so the
 * caller can try another parser. The private constructor starts MDBAppConfig from its defaults and
 * reads a 16-bit result code from bytes 3 and 4. It decodes further fields only when that code is
 * zero. Each field is read only if the frame is long enough to hold it, so a short frame leaves
 * the remaining settings at their defaults, and every decoded byte is also written to the trace.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND
{
    public class MDBExtensionReadMDBAppConfigResponse : MDBDiagnosticResponse
    {
        #region Parse

        private static readonly byte Tag = 0xFF;

        private StringBuilder _trace;

        public static MDBExtensionReadMDBAppConfigResponse Parse(byte[] response)
        {
            // The section byte at offset 5 separates the sibling parsers that share command A1 43:
            // 0 is accepted by the low-level parser, 1 by the state-machine parser and 2 by this
            // one.
            if (response.Length > 6 && response[0] == Tag
                && response[1] == 0xA1 && response[2] == 0x43
                && response[5] == 2)
                return new MDBExtensionReadMDBAppConfigResponse(response);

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

        /// <summary>
        /// Any field the frame is too short to carry, or every field when the result code is
        /// non-zero, keeps the value set by SetDefault.
        /// </summary>
        public MDBApplicationConfiguration MDBAppConfig { get; private set; }

        private MDBExtensionReadMDBAppConfigResponse(byte[] response)
        {
            MDBAppConfig = new MDBApplicationConfiguration();
            MDBAppConfig.SetDefault();

            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n");
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - Read MDB Config\n");
            // The result code is big-endian: bytes 00 05 give 5, and 01 00 gives 256.
            ErrorCode = (ushort)((response[3] << 8) | response[4]);
            // "X2" sets a minimum width, so a code above 0xFF prints as three or four hex digits.
            _trace.Append(ErrorCode.ToString("X2"));
            if (ErrorCode == 0)
            {
                _trace.Append(": Result Code(succesfull)\n");
            }
            else
            {
                _trace.Append(": Result Code(failed)\n");
            }

            _trace.Append("02: ").Append("Application Config\n");
            // On failure the trace ends after the section line, and MDBAppConfig keeps all its
            // defaults.
            if (ErrorCode != 0)
                return;

            // Each length test checks for the last index of its field; for example, Length > 7
            // guarantees that response[7] exists.
            if (response.Length > 6)
            {
                MDBAppConfig.PrintMode = response[6];
                _trace.Append(response[6].ToString("X2")).Append(": Print Mode\n");
            }

            if (response.Length > 7)
            {
                MDBAppConfig.PrinterWidth = response[7];
                _trace.Append(response[7].ToString("X2")).Append(": Printer Width\n");
            }

            if (response.Length > 11)
            {
                // Four bytes are combined big-endian into an int: 00 00 01 F4 gives 500. A first
                // byte of 0x80 or more makes the combined int negative.
                MDBAppConfig.DummyCredit =
                    (response[8] << 24) |
                    (response[9] << 16) |
                    (response[10] << 8) |
                    (response[11]);
                _trace.Append(MDBAppConfig.DummyCredit.ToString("X8")).Append(": Dummy Credit\n");
            }

            if (response.Length > 12)
            {
                // Bits 0 to 3 are separate flags. Bits 4 and 5 select detect-and-authorize (01 on,
                // 10 off, 00 or 11 auto), and bits 6 and 7 select MSAM activation (01 at start, 10
                // none, 11 external, 00 on demand). For example, 0x55 sets the payment-start sound
                // and the read-result sound, with detect-and-authorize ON and MSAM activation at
                // start.
                MDBAppConfig.CardRequestBeep = (response[12] & 0x01) > 0;
                MDBAppConfig.DisplayRequests = (response[12] & 0x02) > 0;
                MDBAppConfig.ConfirmationBeep = (response[12] & 0x04) > 0;
                MDBAppConfig.SendSalesItemDataInBmp60 = (response[12] & 0x08) > 0;
                if ((response[12] & 0x30) == 0x10)
                    MDBAppConfig.DetectAndAuthorizeMode = DetectAndAuthorizeMode.ON;
                else if ((response[12] & 0x30) == 0x20)
                    MDBAppConfig.DetectAndAuthorizeMode = DetectAndAuthorizeMode.OFF;
                else
                    MDBAppConfig.DetectAndAuthorizeMode = DetectAndAuthorizeMode.AUTO;

                if ((response[12] & 0xC0) == 0x40)
                    MDBAppConfig.MsamActivationMode = MsamActivationMode.MSAM_ACTIVATION_AT_START;
                else if ((response[12] & 0xC0) == 0x80)
                    MDBAppConfig.MsamActivationMode = MsamActivationMode.MSAM_NO_ACTIVATION;
                else if ((response[12] & 0xC0) == 0xC0)
                    MDBAppConfig.MsamActivationMode = MsamActivationMode.MSAM_ACTIVATION_EXTERN;
                else
                    MDBAppConfig.MsamActivationMode = MsamActivationMode.MSAM_ACTIVATION_ON_DEMAND;

                _trace.Append(response[12].ToString("X2")).Append(": App config bitmap1(");
                if (MDBAppConfig.CardRequestBeep)
                    _trace.Append(" [Sound at payment start]");
                if (MDBAppConfig.DisplayRequests)
                    _trace.Append(" [Display Requests]");
                if (MDBAppConfig.ConfirmationBeep)
                    _trace.Append(" [Sound at read result]");
                if (MDBAppConfig.SendSalesItemDataInBmp60)
                    _trace.Append(" [Send sales item data in bmp]");
                if (MDBAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.AUTO)
                    _trace.Append(" [Detect and authorize auto]");
                if (MDBAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.OFF)
                    _trace.Append(" [Detect and authorize off]");
                if (MDBAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.ON)
                    _trace.Append(" [Detect and authorize on]");
                if (MDBAppConfig.MsamActivationMode == MsamActivationMode.MSAM_ACTIVATION_AT_START)
                    _trace.Append(" [MSAM: activation at start]");
                if (MDBAppConfig.MsamActivationMode == MsamActivationMode.MSAM_NO_ACTIVATION)
                    _trace.Append(" [MSAM: no activation]");
                if (MDBAppConfig.MsamActivationMode == MsamActivationMode.MSAM_ACTIVATION_EXTERN)
                    _trace.Append(" [MSAM: actiation external]");
                if (MDBAppConfig.MsamActivationMode == MsamActivationMode.MSAM_ACTIVATION_ON_DEMAND)
                    _trace.Append(" [MSAM: activation on demand]");
                _trace.Append(" )\n");
            }

            if (response.Length > 13)
            {
                // Only the listed codepage bytes change Encoding. Any other value keeps the
                // default encoding, although the raw byte is still traced.
                if (response[13] == 0x01)
                {
                    MDBAppConfig.Encoding = "ISO-8859-1";
                }
                else if (response[13] == 0x02)
                {
                    MDBAppConfig.Encoding = "ISO-8859-2";
                }
                else if (response[13] == 0x10)
                {
                    MDBAppConfig.Encoding = "ISO-8859-16";
                }
                else if (response[13] == 0x20)
                {
                    MDBAppConfig.Encoding = "Windows-1252";
                }
                else if (response[13] == 0xFE)
                {
                    MDBAppConfig.Encoding = "UTF-8";
                }
                else if (response[13] == 0xFF)
                {
                    MDBAppConfig.Encoding = "CP437";
                }

                _trace.Append(response[13].ToString("X2")).Append(": Codepage\n");
            }

            if (response.Length > 15)
            {
                // The timeout is a two-byte big-endian value at offsets 14 and 15; for example, 00
                // 3C gives 60.
                MDBAppConfig.VendRequestTimeout = (ushort)((response[14] << 8) | response[15]);
                _trace.Append(MDBAppConfig.VendRequestTimeout.ToString("X4")).Append(": Vend Request Timeout\n");
            }

            if (response.Length > 16)
            {
                // Any non-zero byte counts as true, not just 01.
                if (response[16] > 0)
                {
                    MDBAppConfig.AlwaysBookAfterDetectAndAuthorize = true;
                }
                else
                {
                    MDBAppConfig.AlwaysBookAfterDetectAndAuthorize = false;
                }
                _trace.Append(response[16].ToString("X2")).Append(": Always Book After Detect And Authorize\n");
            }

            if (response.Length > 17)
            {
                // The display mapping adds 0x30 for HD44780 and 0xF0 for AUTOMATIC and has no
                // UTF-8 entry. Unlisted values keep the default DisplayEncoding.
                if (response[17] == 0x01)
                {
                    MDBAppConfig.DisplayEncoding = "ISO-8859-1";
                }
                else if (response[17] == 0x02)
                {
                    MDBAppConfig.DisplayEncoding = "ISO-8859-2";
                }
                else if (response[17] == 0x10)
                {
                    MDBAppConfig.DisplayEncoding = "ISO-8859-16";
                }
                else if (response[17] == 0x20)
                {
                    MDBAppConfig.DisplayEncoding = "Windows-1252";
                }
                else if (response[17] == 0x30)
                {
                    MDBAppConfig.DisplayEncoding = "HD44780";
                }
                else if (response[17] == 0xF0)
                {
                    MDBAppConfig.DisplayEncoding = "AUTOMATIC";
                }
                else if (response[17] == 0xFF)
                {
                    MDBAppConfig.DisplayEncoding = "CP437";
                }

                _trace.Append(response[17].ToString("X2")).Append(": Codepage Display\n");
            }

            if (response.Length > 18)
            {
                // Bits 0 and 1 select separate-select mode (1 on, 2 off, 0 or 3 auto), and bits 2
                // and 3 are separate flags. For example, 0x0D gives mode ON with both flags set.
                if ((response[18] & 0x03) == 1)
                    MDBAppConfig.SeparateSelectMode = SeparateSelectMode.ON;
                else if ((response[18] & 0x03) == 2)
                    MDBAppConfig.SeparateSelectMode = SeparateSelectMode.OFF;
                else
                    MDBAppConfig.SeparateSelectMode = SeparateSelectMode.AUTO;

                _trace.Append(response[18].ToString("X2")).Append(": App config bitmap2(");
                if (MDBAppConfig.SeparateSelectMode == SeparateSelectMode.AUTO)
                    _trace.Append(" [Separate select mode auto]");
                if (MDBAppConfig.SeparateSelectMode == SeparateSelectMode.OFF)
                    _trace.Append(" [Separate select mode off]");
                if (MDBAppConfig.SeparateSelectMode == SeparateSelectMode.ON)
                    _trace.Append(" [Separate select mode on]");

                if ((response[18] & 0x04) == 0x04)
                {
                    MDBAppConfig.SendTerminalIdInsteadOfDeviceId = true;
                }
                else
                {
                    MDBAppConfig.SendTerminalIdInsteadOfDeviceId = false;
                }
                if (MDBAppConfig.SendTerminalIdInsteadOfDeviceId)
                    _trace.Append(" [Send Terminal ID instead of Device ID]");

                if ((response[18] & 0x08) == 0x08)
                {
                    MDBAppConfig.SendVmcInfoInBmp60 = true;
                }
                else
                {
                    MDBAppConfig.SendVmcInfoInBmp60 = false;
                }
                if (MDBAppConfig.SendVmcInfoInBmp60)
                    _trace.Append(" [Send VMC info in bmp]");

                _trace.Append(" )\n");
            }
        }
    }
}
