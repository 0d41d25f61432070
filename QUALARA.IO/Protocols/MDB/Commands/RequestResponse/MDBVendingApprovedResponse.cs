/*
 * Decodes VEND APPROVED (tag 05) and its approved amount, which is two bytes for readers up to
 * level Two and four bytes at level Three. Parse requires length and level to agree and checks the
 * tag. The constructor takes the width from the length alone and traces the amount in both hex and
 * decimal.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 05
    /// VENDING APPROVED
    /// </summary>
    public class MDBVendingApprovedResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x05;
        private StringBuilder _trace = null;


        private MDBVendingApprovedResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Vend Approved\n");
            if (response.Length == 5) {
                // Four bytes big-endian; for example, 05 00 00 01 F4 gives 500.
                Amount = (((uint)response[1]) << 24) + (((uint)response[2]) << 16) + (((uint)response[3]) << 8) + response[4];
                _trace.Append("Vend Amount: ").Append(Amount.ToString("X8")).Append("(" + Amount.ToString() + ")").Append("\n");
            } else {
                // Parse guarantees this branch sees exactly three bytes. For example, 05 00 64
                // gives 100, traced as 0064(100).
                Amount = (((uint)response[1]) << 8) + response[2];
                _trace.Append("Vend Amount: ").Append(Amount.ToString("X4")).Append("(" + Amount.ToString() + ")").Append("\n");
            }
        }


        public static IMDBRequestResponse Parse(byte[] response, ReaderLevelType readerLevel) {
            if (response != null) {
                // A three-byte array at level Three, or a five-byte array at level Two or lower,
                // returns null.
                if (((response.Length == 3) && (readerLevel <= ReaderLevelType.Two)) || ((response.Length == 5) && (readerLevel == ReaderLevelType.Three))) {
                    if (response[0] == Tag) {
                        return new MDBVendingApprovedResponse(response);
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


        public uint Amount { get; private set; }
    }
}
