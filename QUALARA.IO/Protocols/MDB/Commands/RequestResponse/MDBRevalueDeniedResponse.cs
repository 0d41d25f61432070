/*
 * Recognises the one-byte REVALUE DENIED message (tag 0E). Parse returns an instance only for a
 * non-null array of exactly that byte, and the object holds only its tag and a fixed trace line.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 0E
    /// REVALUE DENIED
    /// </summary>
    public class MDBRevalueDeniedResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x0E;
        private StringBuilder _trace = null;


        private MDBRevalueDeniedResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Revalue Denied\n");
        }


        public static MDBRevalueDeniedResponse Parse(byte[] response) {
            // The length check runs before indexing, so an empty array returns null instead of
            // throwing.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBRevalueDeniedResponse(response);
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }
    }
}
