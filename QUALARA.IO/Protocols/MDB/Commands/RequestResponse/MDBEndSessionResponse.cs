/*
 * Recognises the one-byte END SESSION message (tag 07). It holds nothing beyond its tag and a
 * fixed trace line, and Parse returns null for anything else.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 07
    /// END SESSION
    /// </summary>
    public class MDBEndSessionResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x07;
        private StringBuilder _trace = null;


        private MDBEndSessionResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" End Session\n");
        }


        public static MDBEndSessionResponse Parse(byte[] response) {
            // Null, empty or longer arrays all fail these checks and return null, even when the
            // first byte is 07.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBEndSessionResponse(response);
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
