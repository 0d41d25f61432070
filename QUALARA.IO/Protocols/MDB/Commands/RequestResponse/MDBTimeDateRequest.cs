/*
 * Recognises the one-byte TIME/DATE REQUEST (tag 11). Parse returns an instance only for a
 * non-null array holding exactly that byte, and the object carries just its tag and a fixed trace
 * line.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// card reader --> PC <-- VMC 11 
    /// TIME/DATE REQUEST
    /// </summary>
    public class MDBTimeDateRequest : IMDBRequestResponse {
        private static readonly byte Tag = 0x11;
        private StringBuilder _trace = null;


        private MDBTimeDateRequest(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Time/Date Request\n");
        }


        public static MDBTimeDateRequest Parse(byte[] response) {
            // Length is tested before the first byte is read, so an empty array returns null
            // without throwing.
            if (response != null && response.Length == 1 && response[0] == Tag) {
                return new MDBTimeDateRequest(response);
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }


        public uint LimitAmount { get; private set; }
    }
}
