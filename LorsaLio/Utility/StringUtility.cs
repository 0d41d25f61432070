using System;

namespace LorsaLio.Utility
{
    public static class StringUtility
    {
        public static string ReplaceUmlauts(string str)
        {
            str = str.Replace("ä", "ae");
            str = str.Replace("Ä", "Ae");
            str = str.Replace("ö", "oe");
            str = str.Replace("Ö", "Oe");
            str = str.Replace("ü", "ue");
            str = str.Replace("Ü", "Ue");
            str = str.Replace("ß", "ss");
            return str;
        }

        public static int GetIndexOfString(string[] array, string searchString)
        {
            int result = -1;

            if (searchString == null || array == null)
            {
                return result;
            }
            searchString = searchString.Trim();

            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Trim().Equals(searchString))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        public static string GetCsvFromByteArray(byte[] byteArray, string separator)
        {
            string result = "";
            if (byteArray == null)
                return result;

            foreach (byte b in byteArray)
            {
                result += b;
                if (byteArray.Length != 1)
                    result += separator;
            }
            return result;
        }

        public static string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }
    }
}
