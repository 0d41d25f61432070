using System;
using System.Globalization;

namespace LorsaLio.Utility
{
    public static class ParserUtility
    {
        public static float GetFloatFromString(string stringValue)
        {
            float result = 0.0f;

            try
            {
                if (stringValue.Contains(".") || stringValue.Contains(","))
                {
                    if (stringValue.LastIndexOf('.') > stringValue.LastIndexOf(','))
                    {
                        string[] splittedString = stringValue.Split('.');
                        if (splittedString[1].Length == 1)
                        {
                            stringValue += "0";
                        }
                        if (splittedString[1].Length > 2)
                        {
                            stringValue = splittedString[0] + splittedString[1].Substring(0, 2);
                        }
                    }
                    else if (stringValue.Contains(","))
                    {
                        string[] splittedString = stringValue.Split(',');
                        if (splittedString[1].Length == 1)
                        {
                            stringValue += "0";
                        }
                        if (splittedString[1].Length > 2)
                        {
                            stringValue = splittedString[0] + splittedString[1].Substring(0, 2);
                        }
                    }
                    result = float.Parse(stringValue.Replace(",", "").Replace(".", ""))/100.0f;
                }
                else
                {
                    result = float.Parse(stringValue);
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static bool IsFloatString(string stringValue)
        {
            bool result = false;
            try
            {
                stringValue = stringValue.Replace(",", ".");

                
                if (stringValue.Length > 1)
                    StringUtility.ReplaceFirst(stringValue, "0*", "");

                float.Parse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture);
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static int GetIntFromString(string stringValue)
        {
            int result = 0;

            try
            {
                if (stringValue.Length > 1)
                    stringValue = StringUtility.ReplaceFirst(stringValue, "0*", "");

                result = int.Parse(stringValue);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static long GetLongFromString(string stringValue)
        {
            long result = 0;

            try
            {
                if (stringValue.Length > 1)
                    stringValue = StringUtility.ReplaceFirst(stringValue, "0*", "");

                result = long.Parse(stringValue);
            }
            catch (Exception)
            {
            }
            return result;
        }


        public static byte GetByteFromString(string stringValue)
        {
            byte result = 0;
            try
            {
                result = byte.Parse(stringValue);
            }
            catch (Exception)
            {
            }
            return result;
        }


        public static bool IsIntString(string stringValue)
        {
            bool result = false;

            try
            {
                stringValue = stringValue.Replace(",", ".");

                if (stringValue.Length > 1)
                    StringUtility.ReplaceFirst(stringValue, "0*", "");

                int.Parse(stringValue);
                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }
        public static float RoundFloat(this float value, int scale)
        {
            return float.Parse(value.ToString("####0.00"));
        }
        public static double RoundDouble(this double value, int scale)
        {
            return  double.Parse(value.ToString("####0.00"));
        }
    }
}
