/*
 * Decodes DISPLAY REQUEST (tag 02): byte 1 is the display time and every later byte is text, kept
 * as raw bytes. Parse requires at least three bytes, so both the time byte and at least one text
 * byte exist. The constructor copies the text and writes the time to the trace both raw and in
 * seconds.
 */
using System;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// reader --> PC <-- vmc 02 
    /// DISPLAY REQUEST; Request to display text on display controller
    /// </summary>
    public class MDBDisplayDataRequest : IMDBRequestResponse {
        private static readonly byte Tag = 0x2;
        private StringBuilder _trace = null;


        private MDBDisplayDataRequest(byte[] response) {
            // The time byte counts tenths of a second, so 0x32 (50) becomes 5.0 seconds.
            DisplayTimeSec = (response[1] * 0.1);
            Text = new byte[response.Length - 2];
            // Text gets every byte from index 2 to the end, so a 10-byte message yields 8 text
            // bytes.
            Array.Copy(response, 2, Text, 0, Text.Length);
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" DISPLAY REQUEST\n");
            _trace.Append("Display Time: ").Append(response[1].ToString("X2")).Append(" (").Append(DisplayTimeSec.ToString()).Append(" sec.)\n");
            _trace.Append("Display Text: ").Append(QUALARA.Configuration.Util.ConvertToHexString(Text)).Append("\n");
        }


        public static IMDBRequestResponse Parse(byte[] response) {
            if (response != null && response.Length > 2 && response[0] == Tag) {
                return new MDBDisplayDataRequest(response);
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }


        public double DisplayTimeSec { get; private set; }
        public byte[] Text { get; private set; }
    }
}
