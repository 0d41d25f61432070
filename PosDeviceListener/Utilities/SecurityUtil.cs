/*
 * Derives a grouped serial string from a salt and a hardware key using a SHA-1 hex digest.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PosDeviceListener.Utilities
{
    public class SecurityUtil
    {
        /// <summary>
        /// The 40-character uppercase hash is thinned to every other character, which leaves 20
        /// characters. These are cut into five groups of four, with a dash between groups, e.g.
        /// "XXXX-XXXX-XXXX-XXXX-XXXX".
        /// </summary>
        static string GenerateSerial(string hardwareKey, string salt)
        {
            string full = Sha1(salt + hardwareKey);
            full = full.ToUpper();
            string alpha = string.Empty;
            for (int i = 0; i < full.Length - 1; i += 2)
                alpha += full.Substring(i, 1);

            string chunk = string.Empty;

            for (int i = 0; i < alpha.Length - 1; i += 4)
            {
                chunk += alpha.Substring(i, 4);
                // The dash goes after the groups at i = 0, 4, 8 and 12, but not after the last
                // group at i = 16, since 16 < 15 is false.
                if (i < alpha.Length - 5)
                    chunk += "-";
            }
            return chunk;
        }

        /// <summary>
        /// Returns lowercase hex with two digits per byte, or null if hashing throws.
        /// </summary>
        private static string? Sha1(string plaintext)
        {
            try
            {
                SHA1 sha1 = SHA1.Create();
                var bytes = Encoding.UTF8.GetBytes(plaintext);
                var hash = sha1.ComputeHash(bytes);
                var sb = new StringBuilder();
                foreach (var b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
            catch
            {
                return null;
            }
        }
    }
}
