/*
 * Parses the five-byte FF diagnostic reply to an eject-card command (class 05, code 06) into a
 * result code and an eject status, and keeps a hex trace with a label for each byte. Parse
 * validates the length and header bytes and returns null otherwise. The private constructor then
 * reads indexes 1 to 4 directly, and GetTrace returns the text built there.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND {
    /// <summary>
    /// card reader --> PC <-- VMC FF 
    /// Extension Eject Card
    /// </summary>
	public class MDBExtensionEjectCardResponse : MDBDiagnosticResponse {
        private static readonly byte Tag = 0xFF;
        private StringBuilder _trace = null;


        private MDBExtensionEjectCardResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");

            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n"); //5
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - "); //6
            _trace.Append("Eject Card\n");
            ErrorCode = response[3];
            _trace.Append(ErrorCode.ToString("X2")); //result
            // A zero result byte is the only value traced as successful.
            if (ErrorCode == 0x00) {
                _trace.Append(": Result Code(succesfull)\n");
            } else {
                _trace.Append(": Result Code(failed)\n");
            }
            Status = response[4];
            _trace.Append(Status.ToString("X2")); //status
            // Status 00 means the card is gone, while 01, 06 and 10 label where a card still is.
            // Any other value is traced as unknown.
            if (Status == 0x00) {
                _trace.Append(": Status(card removed)\n");
            } else if (Status == 0x01) {
                _trace.Append(": Status(contact card is not removed)\n");
            } else if (Status == 0x06) {
                _trace.Append(": Status(contact card is partly removed)\n");
            } else if (Status == 0x10) {
                _trace.Append(": Status(contactless card is still in the field)\n");
            } else {
                _trace.Append(": Status(unknown)\n");
            }
        }


        public static MDBExtensionEjectCardResponse Parse(byte[] response) {
            // Length and all three header bytes must match together. A four-byte or six-byte array
            // with the same header returns null.
            if (((response.Length == 5) && (response[0] == Tag) && (response[1] == 0x05) && (response[2] == 0x06))) {
                return new MDBExtensionEjectCardResponse(response);
            }
            return null;
        }


        public override string GetTrace() {
            return _trace.ToString();
        }


        public override byte GetTag() {
            return Tag;
        }


        public byte Status { get; private set; }
    }
}
