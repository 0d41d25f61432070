#if CPLUSPLUS_CLI // C++/CLI-Text (std::basic_string), in C# nicht übersetzbar: nicht gebaut
using std;
#endif
using System;
using System.Runtime.InteropServices;

internal class CLICommonTools
{
    public static string ToBase64Url(string data)
    {
        return ToBase64Url(System.Text.Encoding.UTF8.GetBytes(data));
    }
    // convert string to base64 url  (without by url pading "=")
    public static string ToBase64Url(byte[] data)
    {
        System.Text.StringBuilder base64 = new System.Text.StringBuilder(System.Convert.ToBase64String(data).TrimEnd('='));
        base64.Replace('+', '-');
        base64.Replace('/', '_');

        return base64.ToString();
    }
    public static string FromBase64UrlToBase64(string data)
    {
        System.Text.StringBuilder base64 = new System.Text.StringBuilder(data);
        base64.Replace('-', '+');
        base64.Replace('_', '/');
        switch (data.Length % 4)
        {
            case 2:
                base64.Append("==");
                break;
            case 3:
                base64.Append("=");
                break;
        }

        return base64.ToString();
    }

    // convert byte[] to string that contains HEX
    public static string ByteArrayToHexString(byte[] data)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < data.Length; ++i)
        {
            byte b = data[i];
            sb.Append(b.ToString("X2"));
        }
        return sb.ToString();
    }


    // kaufmännisch gerundet: ab ,5 vom Betrag her aufrunden (auch bei negativen Werten)
    public static long CommercialRounding(double value)
    {
        return (long)System.Math.Round(value, System.MidpointRounding.AwayFromZero);
    }

#if CPLUSPLUS_CLI // C++/CLI-Text (std::basic_string), in C# nicht übersetzbar: nicht gebaut
    unsafe public static void MarshalString(string s, basic_string* os)
    {
        IntPtr status = Marshal.StringToHGlobalAnsi(s);

        sbyte* Is = (sbyte*)status.ToPointer();

        sbyte* Ie = Is;
        while (*Ie != 0)
        {
            ++Ie;
        }

        basic_string.assign(os, Is, (uint)(Ie - Is));

        IntPtr ptrToFree = new IntPtr(Is);
        Marshal.FreeHGlobal(ptrToFree);
    }
#endif
}
