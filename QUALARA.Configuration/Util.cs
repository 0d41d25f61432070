/*
 * Byte and hex conversion helpers, plus the cap on how many value bytes the trace output prints.
 */
using System;
using System.Linq;

namespace QUALARA.Configuration
{
    public class Util
    {
        public static int MAX_TRACE_BUFFER_SIZE = 128; 

        /// <summary>
        /// BitConverter produces "0A-BC", which becomes "0ABC".
        /// </summary>
        public static string ConvertToHexString(byte[] value)
        {
            return BitConverter.ToString(value).Replace("-", string.Empty);
        }

        /// <summary>
        /// Most significant byte first, so 0x01020304 gives {01,02,03,04}.
        /// </summary>
        public static byte[] ConvertToBigEndianByteArray(int value)
        {
            return new byte[] {(byte) ((value >> 24) & 0xff), (byte) ((value >> 16) & 0xff), (byte) ((value >> 8) & 0xff), (byte) ((value >> 0) & 0xff) }; 
        }

        public static byte[] ConvertToBigEndianByteArray(ushort value)
        {
            return new byte[] { (byte) ((value >> 8) & 0xff), (byte) ((value >> 0) & 0xff) };
        }

        /// <summary>
        /// Spaces and newlines are removed, and an odd digit count gets a leading zero, so "ABC"
        /// becomes {0x0A,0xBC}. Any non-hex character left over, a tab for example, makes
        /// Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] ConvertHexStringToByteArray(string hexString)
        {
            string cleanedHexString = hexString.Trim(new char[] {' ', '\n'}).Replace(" ", "").Replace("\n", "");
            if ((cleanedHexString.Length % 2) != 0)
            {
                cleanedHexString = "0" + cleanedHexString;
            }

            return Enumerable.Range(0, cleanedHexString.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(cleanedHexString.Substring(x, 2), 16)).ToArray();
        }
    }
}
