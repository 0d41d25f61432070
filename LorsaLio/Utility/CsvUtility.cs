using System;
using System.Data;
using System.IO;
using System.Text;

namespace LorsaLio.Utility
{
    public static class CsvUtility
    {
        public static bool WriteToCsv(Encoding enc, string filepath, DataTable dt, char delimiter)
        {
            StringBuilder sb = new StringBuilder();

            bool error = false;

            try
            {
                foreach (DataColumn col in dt.Columns)
                {
                    sb.Append(col.ColumnName + delimiter);
                }

                foreach (DataRow row in dt.Rows)
                {
                    sb.Append(Environment.NewLine);
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        sb.Append(QuoteValue(row[i].ToString(), delimiter) + delimiter);
                    }
                }

                if (File.Exists(filepath))
                    File.Delete(filepath);

                File.Create(filepath).Close();
                File.AppendAllText(filepath, sb.ToString(), enc);
            }
            catch (Exception)
            {
                error = true;
            }
            return error;
        }

        internal static string QuoteValue(string value, char delimiter)
        {
            if (value.IndexOf(delimiter) >= 0 || value.IndexOf('"') >= 0 || value.IndexOf('\r') >= 0 || value.IndexOf('\n') >= 0)
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }
    }
}
