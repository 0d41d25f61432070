/*
 * Decodes REVALUE LIMIT AMOUNT (tag 0F), whose amount is two bytes for readers at level Two or
 * lower and four bytes at level Three. Parse matches length to level and then checks the tag. The
 * constructor branches on length alone and stores the amount in LimitAmount.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 0F
    /// REVALUE LIMIT AMOUNT
    /// </summary>
    public class MDBRevalueLimitAmountResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x0F;
        private StringBuilder _trace = null;


        private MDBRevalueLimitAmountResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Revalue Limit Amount\n");
            if (response.Length == 3) {
                // Two bytes big-endian; for example, 0F 01 F4 gives 500.
                LimitAmount = (ushort)((response[1] << 8) + response[2]);
                _trace.Append("Limit Amount: ").Append(LimitAmount.ToString("X4")).Append("\n");
            } else if (response.Length == 5) {
                // Four bytes big-endian. This branch sets the amount without adding a trace line.
                LimitAmount = (uint)((response[1] << 24) + (response[2] << 16) + (response[3] << 8) + response[4]);
            }
        }


        public static MDBRevalueLimitAmountResponse Parse(byte[] response, ReaderLevelType readerLevel) {
            if (response != null) {
                // Only level Three accepts the five-byte form, and a three-byte array at level
                // Three is refused.
                if (((response.Length == 3) && (readerLevel <= ReaderLevelType.Two)) || ((response.Length == 5) && (readerLevel == ReaderLevelType.Three))) {
                    if (response[0] == Tag) {
                        return new MDBRevalueLimitAmountResponse(response);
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


        public uint LimitAmount { get; private set; }
    }
}
