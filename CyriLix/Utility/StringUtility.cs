/*
 * Static string helpers that spell German umlauts and ß as ASCII pairs, find a trimmed string in
 * an array, join bytes as decimal text, and replace the first ordinal match.
 */
using System;

namespace CyriLix.Utility
{
	public class StringUtility
	{
		#region Static Methods

		/// <summary>
		/// The replacements are case-specific, so "Ä" becomes "Ae"; a null argument throws.
		/// </summary>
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
            int indexOf = -1;
            // A null array or search string yields -1 without scanning.
            if (searchString == null || array == null)
                return indexOf;

            searchString = searchString.Trim();

            for (int i = 0; i < array.Length; i++)
            {
                // Both sides are trimmed, so " a " matches "a"; the match is case-sensitive and
                // the first hit wins.
                if (array[i].Trim().Equals(searchString))
                {
                    indexOf = i;
                    break;
                }
            }
            return indexOf;
        }
		public static string GetCsvFromByteArray(byte[] byteArray, string separator)
		{
			string combined = "";
			if(byteArray == null) return combined;
			foreach(byte b in byteArray)
			{
				combined += b.ToString();
				// Multi-byte arrays get a trailing separator: {1,2} with "," gives "1,2,", while
				// {7} gives "7".
				if(byteArray.Length != 1)
				{
					combined += separator;
				}
			}
			return combined;
		}
		public static string ReplaceFirst(string text, string search, string replace)
		{
			// An empty search matches at position 0, so the replacement is simply prepended.
			int pos = text.IndexOf(search, StringComparison.Ordinal);
			if(pos < 0)
			{
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}

		#endregion
	}
}
