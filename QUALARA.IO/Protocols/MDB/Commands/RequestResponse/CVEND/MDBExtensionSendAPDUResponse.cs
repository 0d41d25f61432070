/*
 * Decodes the reply to an APDU sent through the diagnostic channel (class 05, code 03) and exposes
 * everything after the four-byte header as ResponseData. Parse requires at least four bytes and
 * the FF marker, and returns null otherwise. The one-byte result code at offset 3 is traced as
 * success (0), command error (1), success with an answer that is too long (2) or failure, and the
 * data is copied in every case.
 */
using System;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND
{
    public class MDBExtensionSendAPDUResponse : MDBDiagnosticResponse
    {
        #region Parse

        private static readonly byte Tag = 0xFF;

        private StringBuilder _trace;

        public static MDBExtensionSendAPDUResponse Parse(byte[] response)
        {
            if (response.Length >= 4 && response[0] == Tag
                && response[1] == 0x05 && response[2] == 0x03)
                return new MDBExtensionSendAPDUResponse(response);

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
        /// ResponseData stays null when the frame is exactly four bytes long.
        /// </summary>
        public byte[] ResponseData { get; private set; }

        private MDBExtensionSendAPDUResponse(byte[] response)
        {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n");
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - Send APUD Response\n");
            ErrorCode = response[3];
            _trace.Append(ErrorCode.ToString("X2"));
            if (ErrorCode == 0)
            {
                _trace.Append(": Result Code(succesfull)\n");
            }
            else if (ErrorCode == 1)
            {
                _trace.Append(": Result Code(Command Error)\n");
            }
            else if (ErrorCode == 2)
            {
                // Code 2 is still a success, so a caller that treats every non-zero ErrorCode as
                // failure would reject this case.
                _trace.Append(": Result Code(succesfull, answer too long, FTL is needed)\n");
            }
            else
            {
                _trace.Append(": Result Code(failed)\n");
            }

            if (response.Length > 4)
            {
                // For example, the frame FF 05 03 00 90 00 gives ResponseData 90 00, copied from
                // offset 4 to the end.
                ResponseData = new byte[response.Length - 4];
                Array.Copy(response, 4, ResponseData, 0, ResponseData.Length);
                _trace.Append(Util.ConvertToHexString(ResponseData)).Append(" :Response Data\n");
            }
        }
    }
}
