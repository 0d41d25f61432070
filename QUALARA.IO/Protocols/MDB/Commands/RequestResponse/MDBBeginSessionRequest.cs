/*
 * Decodes the BEGIN SESSION message (tag 03), whose layout depends on the reader level: 3 bytes at
 * level One, 10 bytes at levels Two and Three, and 17 bytes at level Four. Parse picks the
 * accepted length from the level and checks the tag, and only then calls the private constructor.
 * The constructor branches on length alone to fill funds, payment media, payment type and data
 * and, in the longest form, language, currency and card option. Properties absent from the
 * received form stay zero.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// card reader --> PC <-- VMC_POLL 3
    /// BEGIN SESSION
    /// </summary>
    public class MDBBeginSessionRequest : IMDBRequestResponse {
        private static readonly byte Tag = 0x03;
        private StringBuilder _trace = null;


        private MDBBeginSessionRequest(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" BEGIN SESSION\n");

            if (response.Length == 3) {
                // Funds are two bytes big-endian, and FF FF is mapped to -1 as a separate marker.
                // So 03 01 F4 gives 500, while 03 FF FF gives -1.
                FundsAvailable = response[1] == 0xFF && response[2] == 0xFF ? -1 : (response[1] << 8) + response[2];
                _trace.Append("Funds Available: ").Append(FundsAvailable.ToString("X4")).Append("\n");
            } else if (response.Length == 10) {
                FundsAvailable = response[1] == 0xFF && response[2] == 0xFF ? -1 : (response[1] << 8) + response[2];
                // The media ID is four bytes big-endian. Each byte is cast to uint before
                // shifting, so a high first byte does not produce a negative value.
                PaymentMediaID = (((uint)response[3]) << 24) + (((uint)response[4]) << 16) + (((uint)response[5]) << 8) + response[6];
                PaymentType = response[7];
                PaymentData = (ushort)((response[8] << 8) + response[9]);
                _trace.Append("Funds Available: ").Append(FundsAvailable.ToString("X4")).Append("\n");
                _trace.Append("Payment Media ID: ").Append(PaymentMediaID.ToString("X8")).Append("\n");
                _trace.Append("Payment Type: ").Append(PaymentType.ToString("X2")).Append("\n");
                _trace.Append("Payment Data: ").Append(PaymentData.ToString("X4")).Append("\n");
            } else if(response.Length == 17) {
                // The 17-byte form carries funds in four bytes with no FF FF marker check. Every
                // later field sits two positions further right than in the 10-byte form.
                FundsAvailable = (response[1] << 24) + (response[2] << 16) + (response[3] << 8) + response[4];
                PaymentMediaID = (((uint)response[5]) << 24) + (((uint)response[6]) << 16) + (((uint)response[7]) << 8) + response[8];
                PaymentType = response[9];
                PaymentData = (ushort)((response[10] << 8) + response[11]);
                UserLanguage = (ushort)((response[12] << 8) + response[13]);
                CurrencyCode = (ushort)((response[14] << 8) + response[15]);
                CardOption = response[16];
                _trace.Append("Funds Available: ").Append(FundsAvailable.ToString("X4")).Append("\n");
                _trace.Append("Payment Media ID: ").Append(PaymentMediaID.ToString("X8")).Append("\n");
                _trace.Append("Payment Type: ").Append(PaymentType.ToString("X2")).Append("\n");
                _trace.Append("Payment Data: ").Append(PaymentData.ToString("X4")).Append("\n");
                _trace.Append("User Language: ").Append(UserLanguage.ToString("X4")).Append("\n");
                _trace.Append("Currency Code: ").Append(CurrencyCode.ToString("X4")).Append("\n");
                _trace.Append("Card Option: ").Append(CardOption.ToString("X2")).Append("\n");
            }
        }


        public static IMDBRequestResponse Parse(byte[] response, ReaderLevelType readerLevel) {
            if (response != null) {
                // Length and level must agree; for example, a 10-byte array at level One is
                // refused. The tag is checked last.
                if (((response.Length == 3) && (readerLevel == ReaderLevelType.One)) ||
                    ((response.Length == 10) && ((readerLevel == ReaderLevelType.Two)||(readerLevel == ReaderLevelType.Three))) ||
                    ((response.Length == 17) && (readerLevel == ReaderLevelType.Four))) {
                    if (response[0] == Tag) {
                        return new MDBBeginSessionRequest(response);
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


        public int FundsAvailable { get; private set; }
        public uint PaymentMediaID { get; private set; }
        public byte PaymentType { get; private set; }
        public ushort PaymentData { get; private set; }
        public ushort UserLanguage { get; private set; }
        public ushort CurrencyCode { get; private set; }
        public byte CardOption { get; private set; }
    }
}
