/*
 * Recognises the one-byte REVALUE APPROVED message (tag 0D). Parse returns an instance only for a
 * non-null array of exactly that byte, and the object holds nothing but its tag and a fixed trace
 * line.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 0D
    /// REVALUE APPROVED
    /// </summary>
    public class MDBRevalueApprovedResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x0D;
        private StringBuilder _trace = null;


        private MDBRevalueApprovedResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Revalue Approved\n");
        }


        public static MDBRevalueApprovedResponse Parse(byte[] response) {
            // The length check runs before indexing, so an empty array returns null instead of
            // throwing.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBRevalueApprovedResponse(response);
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
