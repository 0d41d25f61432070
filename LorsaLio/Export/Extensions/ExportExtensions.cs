/*
 * Joins an object's public property values, read by reflection, into one line separated by the
 * given delimiter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LorsaLio.Export.Extensions
{
    public static class ExportExtensions
    {
        private static string ToCsv(this object toConvert, char delimiter)
        {
            var valueString = string.Empty;
            valueString = toConvert.GetType().GetProperties().Aggregate(valueString, (current, propertyInfo) => current + (delimiter + propertyInfo.GetValue(toConvert)?.ToString()));
            // Each property adds the delimiter first, so the leading one is dropped: A=1 and
            // B=null give ";1;", returned as "1;".
            return valueString.Length > 0 ? valueString.Substring(1) : valueString;
        }

        private static string ToCsv(this List<object> toConvert, char delimiter = ';')
        {
            return string.Empty;
        }
    }
}
