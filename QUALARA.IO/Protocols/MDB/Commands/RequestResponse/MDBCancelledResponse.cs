/*
 * Recognises the single-byte CANCELLED message with tag 08. Parse returns an instance only for a
 * non-null one-byte array holding that tag, and the object carries nothing but its tag and a fixed
 * trace line.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 08
    /// CANCELLED: Upon session cancel request, command approved
    /// </summary>
    public class MDBCancelledResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x08;
        private StringBuilder _trace = null;


        private MDBCancelledResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Cancelled\n");
        }


        public static MDBCancelledResponse Parse(byte[] response) {
            // Any extra byte fails the length test, so a longer array with the same first byte
            // returns null.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBCancelledResponse(response);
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
