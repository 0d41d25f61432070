/*
 * Recognises MALFUNCTION / ERROR (tag 0A), a two-byte message whose second byte is an error code.
 * Parse accepts only a non-null array of exactly two bytes starting with the tag, so the
 * constructor can read index 1 without a check. The code is exposed as ErrorCode and written to
 * the trace in hex.
 */
namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    using System.Text;
    /// <summary>
    /// PC --> card reader <-- VMC 0A
    /// MALFUNCTION / ERROR
    /// </summary>
    public class MDBMalfunctionErrorResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x0A;
        private StringBuilder _trace = null;


        private MDBMalfunctionErrorResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Malfunction / Error\n");
            ErrorCode = response[1];
            _trace.Append("Error Code: ").Append(ErrorCode.ToString("X2")).Append("\n");
        }


        public static MDBMalfunctionErrorResponse Parse(byte[] response) {
            if (response != null && response.Length == 2 && response[0] == Tag) {
                return new MDBMalfunctionErrorResponse(response);
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }


        public byte ErrorCode { get; private set; }
    }
}
