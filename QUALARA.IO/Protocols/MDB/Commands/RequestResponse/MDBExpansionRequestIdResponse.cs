/*
 * Decodes the expansion Request ID reply (tag 09) into manufacturer code, serial number, model
 * number, software version and, for higher reader levels, a 32-bit optional-features word. Parse
 * allows 30 bytes at level One or lower and 34 bytes at level Two or higher. The constructor reads
 * fixed positions, so the three strings are always 3, 12 and 12 characters long.
 */
using System;
using System.Text;
using QUALARA.Configuration.App.Sections.MDB;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// card reader --> PC <-- VMC FD
    /// Expansion - Request ID response
    /// </summary>
    public class MDBExpansionRequestIdResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x09;
        private StringBuilder _trace = null;


        private MDBExpansionRequestIdResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" EXPANSION - Request ID Response\n");
            // Strings start empty and the feature word starts at zero, so a 30-byte reply leaves
            // OptionalFeatures at 0.
            ManufactureCode = SerialNumber = ModelNumber = "";
            OptionalFeatures = 0x00000000;
            // Each byte becomes the character with the same numeric code, with no text encoding
            // applied. Bytes 1 to 3, 4 to 15 and 16 to 27 form the three strings.
            for (int i = 1; i < 4; i++) {
                ManufactureCode = ManufactureCode + Convert.ToChar(response[i]).ToString();
            }
            for (int i = 4; i < 16; i++) {
                SerialNumber = SerialNumber + Convert.ToChar(response[i]).ToString();
            }
            for (int i = 16; i < 28; i++) {
                ModelNumber = ModelNumber + Convert.ToChar(response[i]).ToString();
            }
            // The version is bytes 28 and 29 big-endian; for example, 01 23 gives 0x0123.
            SoftwareVersion = (ushort)((response[28] << 8) + response[29]);
            _trace.Append("ManufactureCode: ").Append(ManufactureCode).Append("\n");
            _trace.Append("Serial Number: ").Append(SerialNumber).Append("\n");
            _trace.Append("Model Number: ").Append(ModelNumber).Append("\n");
            _trace.Append("Software Version: ").Append(SoftwareVersion.ToString("X4")).Append("\n");
            // Bytes 30 to 33 are shifted in one at a time, most significant first, so 00 00 00 20
            // gives 0x00000020.
            if (response.Length == 34) {
                OptionalFeatures = response[30];
                OptionalFeatures <<= 8;
                OptionalFeatures += response[31];
                OptionalFeatures <<= 8;
                OptionalFeatures += response[32];
                OptionalFeatures <<= 8;
                OptionalFeatures += response[33];
                _trace.Append("Optional Features: ").Append(OptionalFeatures.ToString("X8")).Append("\n");
            }
        }


        public static IMDBRequestResponse Parse(byte[] response, ReaderLevelType readerLevel) {
            if (response != null) {
                if ((((response.Length == 30) && (readerLevel <= ReaderLevelType.One))) ||
                    (((response.Length == 34) && (readerLevel >= ReaderLevelType.Two)))) {
                    if (response[0] == Tag) {
                        return new MDBExpansionRequestIdResponse(response);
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


        public string ManufactureCode { get; private set; }
        public string SerialNumber { get; private set; }
        public string ModelNumber { get; private set; }
        public ushort SoftwareVersion { get; private set; }
        public uint OptionalFeatures { get; private set; }
    }
}
