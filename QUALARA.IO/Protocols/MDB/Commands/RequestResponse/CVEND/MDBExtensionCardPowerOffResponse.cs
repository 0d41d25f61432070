/*
 * Recognises a four-byte FF diagnostic reply of command class 05, code 04 and turns it into an
 * object that holds the result byte and a readable trace. Callers go through Parse, which checks
 * the bytes and returns null on any mismatch. Only after that does the private constructor read
 * indexes 1 to 3, with no checks of its own.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND {
    /// <summary>
    /// card reader --> PC <-- VMC FF 
    /// Extension Card Power Off
    /// </summary>
	public class MDBExtensionCardPowerOffResponse : MDBDiagnosticResponse {
        private static readonly byte Tag = 0xFF;
        private StringBuilder _trace = null;


        private MDBExtensionCardPowerOffResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");

            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n"); //5
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - "); //4
            _trace.Append("Power Off\n");
            ErrorCode = response[3];
            _trace.Append(ErrorCode.ToString("X2")); //result
            // Only zero is traced as success. Any other result byte is traced as failed, and its
            // value stays in ErrorCode.
            if (ErrorCode == 0x00) {
                _trace.Append(": Result Code(succesfull)\n");
            } else {
                _trace.Append(": Result Code(failed)\n");
            }
        }


        public static MDBExtensionCardPowerOffResponse Parse(byte[] response) {
            if (((response.Length == 4) && (response[0] == Tag) && (response[1] == 0x05) && (response[2] == 0x04))) {
                return new MDBExtensionCardPowerOffResponse(response);
            }
            return null;
        }


        public override string GetTrace() {
            return _trace.ToString();
        }


        public override byte GetTag() {
            return Tag;
        }
    }
}
