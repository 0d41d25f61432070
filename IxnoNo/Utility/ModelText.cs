using System;
using System.Globalization;
using System.Linq;
using System.Security;

namespace IxnoNo.Utility
{
    /// <summary>
    /// Writes the public properties of a model object as one csv row or one xml element (ToCsv/ToXml of the models)
    /// </summary>
    internal static class ModelText
    {
        private static string Format(object value)
        {
            return value is IFormattable formattable
                ? formattable.ToString(null, CultureInfo.InvariantCulture)
                : value?.ToString() ?? string.Empty;
        }

        private static System.Reflection.PropertyInfo[] Properties(object model)
        {
            return model.GetType().GetProperties()
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0
                            && (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal)))
                .ToArray();
        }

        public static string ToCsv(object model)
        {
            return Properties(model).Aggregate(string.Empty,
                (current, p) => current + Format(p.GetValue(model)) + Constants.CsvSeparater);
        }

        public static string ToXml(object model)
        {
            var name = model.GetType().Name;
            return "<" + name + ">" + Properties(model).Aggregate(string.Empty,
                       (current, p) => current + "<" + p.Name + ">" + SecurityElement.Escape(Format(p.GetValue(model))) + "</" + p.Name + ">")
                   + "</" + name + ">" + Constants.LineEnd;
        }
    }
}
