/*
 * Recognises the one-byte SESSION CANCEL REQUEST (tag 04). Parse returns an instance only for a
 * non-null array holding exactly that byte, and the object carries only its tag and a fixed trace
 * line.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 04
    /// SESSION CANCEL REQUEST ---> beginning of command sequense
    /// </summary>
    public class MDBSessionCancelRequest : IMDBRequestResponse {
        private static readonly byte Tag = 0x04;
        private StringBuilder _trace = null;


        private MDBSessionCancelRequest(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" SESSION CANCEL REQUEST\n");
        }


        public static IMDBRequestResponse Parse(byte[] response) {
            // Length is tested before the first byte is read, so an empty array returns null
            // without throwing.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBSessionCancelRequest(response);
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
