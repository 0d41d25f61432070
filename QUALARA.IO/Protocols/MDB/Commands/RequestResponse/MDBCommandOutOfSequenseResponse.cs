/*
 * Recognises COMMAND OUT OF SEQUENCE (tag 0B). It is one byte from a level-One reader and two
 * bytes, adding a status, from any other level. Parse matches length to level before checking the
 * tag, and the constructor reads Status only when the second byte is present.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 0B
    /// COMMAND OUT OF SEQUENCE
    /// </summary>
    public class MDBCommandOutOfSequenseResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x0B;
        private StringBuilder _trace = null;


        private MDBCommandOutOfSequenseResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Command Out of Sequense\n");

            // Level-One replies have no status byte, so Status stays zero for them.
            if (response.Length == 2) {
                Status = response[1];
                _trace.Append("Status: ").Append(Status.ToString("X2")).Append("\n");
            }
        }


        public static MDBCommandOutOfSequenseResponse Parse(byte[] response, ReaderLevelType readerLevel) {
            if (response != null) {
                // A one-byte reply at level Two or above, or a two-byte reply at level One, is
                // refused.
                if (((response.Length == 1) && (readerLevel == ReaderLevelType.One)) ||
                    ((response.Length == 2) && (readerLevel != ReaderLevelType.One))) {
                    if (response[0] == Tag) {
                        return new MDBCommandOutOfSequenseResponse(response);
                    }
                }
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }


        public byte Status { get; private set; }
    }
}
