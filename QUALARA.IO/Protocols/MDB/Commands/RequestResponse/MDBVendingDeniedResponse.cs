/*
 * Recognises the one-byte VENDING DENIED message (tag 06). Parse returns an instance only for a
 * non-null array holding exactly that byte, and the object carries only its tag and a fixed trace
 * line.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 06
    /// VENDING DENIED
    /// </summary>
    public class MDBVendingDeniedResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x06;
        private StringBuilder _trace = null;


        private MDBVendingDeniedResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Vending denied\n");
        }


        public static IMDBRequestResponse Parse(byte[] response) {
            // Length is tested before the first byte is read, so an empty array returns null
            // without throwing.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBVendingDeniedResponse(response);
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
