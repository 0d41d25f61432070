using System.Text;

namespace DalraFen
{
    /// <summary>
    /// Base32 nach RFC 4648 (A-Z, 2-7) ohne Füllzeichen, für Hash und Signatur auf dem Beleg
    /// </summary>
    public class Base32Url
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public string ToBase32String(byte[] data)
        {
            StringBuilder result = new StringBuilder((data.Length * 8 + 4) / 5);
            int buffer = 0;
            int bits = 0;
            foreach (byte b in data)
            {
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    result.Append(Alphabet[(buffer >> (bits - 5)) & 0x1F]);
                    bits -= 5;
                }
            }
            if (bits > 0)
            {
                result.Append(Alphabet[(buffer << (5 - bits)) & 0x1F]);
            }
            return result.ToString();
        }
    }
}
