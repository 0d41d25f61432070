/*
 * Decodes the FF diagnostic reply to a detect-card command (class 05, code 01 or 10) into status,
 * technology, card type, subtype and UID, and builds a labelled hex trace line by line. Parse
 * gates the bytes and is the only way to create an instance. The constructor then walks the array
 * in order and reads each optional field only when the array is long enough to hold it. Code 01
 * must be exactly five bytes, so only code 10 replies can carry the extra fields.
 */
using System;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND {
    /// <summary>
    /// card reader --> PC <-- VMC FF 
    /// Extension Detect Card
    /// </summary>
    public class MDBExtensionDetectCardResponse : MDBDiagnosticResponse {
        private static readonly byte Tag = 0xFF;
        private StringBuilder _trace = null;


        private MDBExtensionDetectCardResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");

            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n"); //5
            _trace.Append(response[2].ToString("X2"));   //1/16
            // Parse lets through only codes 01 and 10, so anything other than 01 here is the
            // extended form.
            if(response[2] == 0x01) {
                _trace.Append(": Command Code - Detect Card\n"); //1
            } else {
                _trace.Append(": Command Code - Detect Card extended\n"); //1
            }
            ErrorCode = response[3];
            _trace.Append(ErrorCode.ToString("X2"));   //result
            if (ErrorCode == 0x00) {
                _trace.Append(": Result Code(succesfull)\n");
            } else {
                _trace.Append(": Result Code(failed)\n");
            }
            // Index 4 is always present because Parse demands at least five bytes.
            Status = response[4];
            _trace.Append(Status.ToString("X2")); //status
            if(Status == 0x00) {
                _trace.Append(": Status(no card detected)\n");
            } else if (Status == 0x01) {
                _trace.Append(": Status(card fully inserted)\n");
            } else if (Status == 0x06) {
                _trace.Append(": Status(card partly inserted)\n");
            } else if (Status == 0x10) {
                _trace.Append(": Status(contactless card detected)\n");
            }

            // The remaining fields are positional: byte 5 is technology, byte 6 card type, bytes 7
            // to 10 subtype, and byte 11 onward the UID. Each block is read only when the array
            // reaches it, so a short code-10 reply leaves the later properties at their defaults
            // of zero or null.
            if (response.Length >= 6) {
                Technology = response[5];
                _trace.Append(Technology.ToString("X2")); //technology
                if (Technology == 0x01) {
                    _trace.Append(": Technology(ISO14443-A)\n");
                } else if (Technology == 0x02) {
                    _trace.Append(": Technology(ISO14443-B)\n");
                } else if (Technology == 0x03) {
                    _trace.Append(": Technology(Jewel)\n");
                } else if (Technology == 0x04) {
                    _trace.Append(": Technology(FeliCa)\n");
                } else if (Technology == 0x05) {
                    _trace.Append(": Technology(ST)\n");
                } else if (Technology == 0x06) {
                    _trace.Append(": Technology(ASK)\n");
                } else if (Technology == 0x07) {
                    _trace.Append(": Technology(Innovatron)\n");
                } else {
                    _trace.Append(": Technology(unknown)\n");
                }
            }
            if (response.Length >= 7) {
                CardType = response[6];
                _trace.Append(CardType.ToString("X2"));    //cardtype
                if (CardType == 0x00) {
                    _trace.Append(": Card Type(ISO14443-4)\n");
                } else if (CardType == 0x01) {
                    _trace.Append(": Card Type(Mifare)\n");
                } else if (CardType == 0x02) {
                    _trace.Append(": Card Type(FeliCa)\n");
                } else {
                    _trace.Append(": Card Type(unknown)\n");
                }
            }
            if (response.Length >= 11) {
                // The four bytes are joined big-endian. Casting each byte to uint keeps the shift
                // by 24 unsigned. For example, 00 01 03 44 gives 0x00010344.
                CardSubType = ((uint)response[7] << 24) + ((uint)response[8] << 16) + ((uint)response[9] << 8) + response[10];
                _trace.Append(CardSubType.ToString("X8"));
                if (CardSubType == 0xFFFFFFFF) {
                    _trace.Append(": Card Subtype(not used)\n");
                } else if (CardSubType == 0x00000001) {
                    _trace.Append(": Card Subtype(Mifare Classic 1k)\n");
                } else if (CardSubType == 0x00000002) {
                    _trace.Append(": Card Subtype(Mifare Classic 4k)\n");
                } else if (CardSubType == 0x00000003) {
                    _trace.Append(": Card Subtype(Mifare Ultralight)\n");
                } else if (CardSubType == 0x00000004) {
                    _trace.Append(": Card Subtype(SLE55R)\n");
                } else if (CardSubType == 0x00000026) {
                    _trace.Append(": Card Subtype(Mifare mini)\n");
                } else if (CardSubType == 0x00000036) {
                    _trace.Append(": Card Subtype(Mifare Plus SL1 2k)\n");
                } else if (CardSubType == 0x00000037) {
                    _trace.Append(": Card Subtype(Mifare Plus SL1 4k)\n");
                } else if (CardSubType == 0x00000038) {
                    _trace.Append(": Card Subtype(Mifare Plus SL2 2k)\n");
                } else if (CardSubType == 0x00000039) {
                    _trace.Append(": Card Subtype(Mifare Plus SL2 4k)\n");
                } else if (CardSubType == 0x0000FE00) {
                    _trace.Append(": Card Subtype(ISO14443-4)\n");
                } else if (CardSubType == 0x0000FE03) {
                    _trace.Append(": Card Subtype(Mifare Emulation)\n");
                } else if (CardSubType == 0x0000FE04) {
                    _trace.Append(": Card Subtype(Mifare Plus SL3)\n");
                } else if (CardSubType == 0x00010344) {
                    _trace.Append(": Card Subtype(Mifare Desfire)\n");
                } else {
                    _trace.Append(": Card Type(unknown)\n");
                }
            }
            // The UID is every byte from index 11 to the end, so a 15-byte reply yields a 4-byte
            // UID. This block runs only when the array is longer than 12 bytes.
            if (response.Length > 12) {
                UID = new byte[response.Length - 11];
                Array.Copy(response, 11, UID, 0, UID.Length);
                _trace.Append(QUALARA.Configuration.Util.ConvertToHexString(UID)).Append(" :UID\n");
            }
        }


        public static MDBExtensionDetectCardResponse Parse(byte[] response) {
            // Code 01 is accepted only at exactly five bytes, while code 10 takes five or more,
            // which leaves room for the optional trailing fields.
            if (((response.Length == 5) && (response[0] == Tag) && (response[1] == 0x05) && (response[2] == 0x01)) ||
                ((response.Length >= 5) && (response[0] == Tag) && (response[1] == 0x05) && (response[2] == 0x10))) {
                
    return new MDBExtensionDetectCardResponse(response);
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
        public byte Technology { get; private set; }
        public byte CardType { get; private set; }
        public uint CardSubType { get; private set; }
        public byte[] UID { get; private set; }
    }
}
