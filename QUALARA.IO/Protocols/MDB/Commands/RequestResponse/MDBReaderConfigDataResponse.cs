/*
 * Decodes the eight-byte READER CONFIG DATA message (tag 01) into the reader's feature level,
 * currency code, scale factor, decimal places, maximum response time and option bits. Parse checks
 * length and tag and is the only way to create an instance. The constructor reads each field from
 * a fixed index between 1 and 7, then writes all of them to the trace in hex.
 */
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// card reader --> PC <-- VMC 01 
    /// READER CONFIG DATA, upon power, sent as a specific expansion command (identification)
    /// </summary>
    public class MDBReaderConfigDataResponse : IMDBRequestResponse {
        private static readonly byte Tag = 0x01;
        private StringBuilder _trace = null;


        private MDBReaderConfigDataResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" READER - Configuration data response\n");
            ReaderFeatureLevel = response[1];
            CurrencyCode = (ushort)((response[2] << 8) + response[3]);
            // The currency code is two bytes big-endian with the top four bits masked off, so
            // bytes 18 40 give 0x1840 and then 0x0840.
            CurrencyCode &= 0x0FFF;
            ScaleFactor = response[4];
            DecimalPlaces = response[5];
            // Fields are stored raw; no scaling by ScaleFactor or DecimalPlaces is applied here.
            AppMaxResponseTime = response[6];
            MiscOptions = response[7];
            _trace.Append("Reader Feature Level: ").Append(ReaderFeatureLevel.ToString("X2")).Append("\n");
            _trace.Append("Currency Code: ").Append(CurrencyCode.ToString("X4")).Append("\n");
            _trace.Append("Scale Factor: ").Append(ScaleFactor.ToString("X2")).Append("\n");
            _trace.Append("Decimal Places: ").Append(DecimalPlaces.ToString("X2")).Append("\n");
            _trace.Append("App Max Response Time: ").Append(AppMaxResponseTime.ToString("X2")).Append("\n");
            _trace.Append("Misc Options: ").Append(MiscOptions.ToString("X2")).Append("\n");
        }


        public static IMDBRequestResponse Parse(byte[] response) {
            if (response != null && response.Length == 8 && response[0] == Tag) {
                return new MDBReaderConfigDataResponse(response);
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }


        public byte ReaderFeatureLevel { get; private set; }
        public ushort CurrencyCode { get; private set; }
        public byte ScaleFactor { get; private set; }
        public byte DecimalPlaces { get; private set; }
        public byte AppMaxResponseTime { get; private set; }
        public byte MiscOptions { get; private set; }
    }
}
