using QUALARA.Configuration;

namespace QUALARA.IO
{
    /// <summary>
    /// Erweiterungsmethoden für die Hex-Darstellung, gleichwertig zu den statischen Methoden in QUALARA.Configuration.Util.
    /// </summary>
    public static class HexExtensions
    {
        public static string ConvertToHexString(this byte[] value)
        {
            return Util.ConvertToHexString(value);
        }

        public static byte[] ConvertHexStringToByteArray(this string hexString)
        {
            return Util.ConvertHexStringToByteArray(hexString);
        }
    }
}
