/*
 * Decodes the reply to a card-reset diagnostic command and exposes the bytes after the header as
 * ATR. Parse accepts frames of at least four bytes that start with FF and carry command class 05
 * and code 02; otherwise it returns null. Unlike the configuration replies, the result code is a
 * single byte at offset 3, and the trailing bytes are copied whatever that code is.
 */
using System;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND
{
    public class MDBExtensionResetCardResponse : MDBDiagnosticResponse
    {
        #region Parse

        private static readonly byte Tag = 0xFF;

        private StringBuilder _trace;

        public static MDBExtensionResetCardResponse Parse(byte[] response)
        {
            if (response.Length >= 4 && response[0] == Tag
                && response[1] == 0x05 && response[2] == 0x02)
                return new MDBExtensionResetCardResponse(response);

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
        /// ATR stays null when the frame is exactly four bytes long, so callers must check for null
        /// before using it.
        /// </summary>
        public byte[] ATR { get; private set; }

        private MDBExtensionResetCardResponse(byte[] response)
        {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n");
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - Reset Card\n");
            // Code 0 is traced as success, 1 as reset failed, and any other value as failed.
            ErrorCode = response[3];
            _trace.Append(ErrorCode.ToString("X2"));
            if (ErrorCode == 0)
            {
                _trace.Append(": Result Code(succesfull)\n");
            }
            else if (ErrorCode == 1)
            {
                _trace.Append(": Result Code(Reset failed)\n");
            }
            else
            {
                _trace.Append(": Result Code(failed)\n");
            }

            if (response.Length > 4)
            {
                // Everything from offset 4 onward is copied; a 7-byte frame gives a 3-byte ATR
                // taken from offsets 4 to 6.
                ATR = new byte[response.Length - 4];
                Array.Copy(response, 4, ATR, 0, ATR.Length);
                _trace.Append(Util.ConvertToHexString(ATR)).Append(" :ATR\n");
            }
        }
    }
}
