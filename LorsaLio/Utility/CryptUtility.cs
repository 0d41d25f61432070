using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LorsaLio.Utility
{
    public class CryptUtility
    {
        private static readonly String[] Plainarray = {
            "!", "#", "$", "%", "&", "'", "(", ")", "*", "+", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V",
            "W", "X", "Y", "Z", "[", "]", "^", "_", "`", "a", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l",
            "m", "b", "-", ".", "/", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", ":", ";", "<", "=", ">",
            "?", "@", "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "n", "o", "p", "q", "r", "s",
            "t", "u", "v", "w", "x", "y", "z", "{", "|", "}"
        };

        private static readonly String[] Codedarray =
        {
            "aja", "ajb", "ajc", "ajd", "aje", "ajf", "ajg", "ajh", "aji", "aaj",
            "bja", "bjb", "bjc", "bjd", "bje", "bjf", "bjg", "bjh", "bji", "baj",
            "baa", "bab", "bac", "bad", "bae", "baf", "cja", "cjb", "cjc", "cjd",
            "cje", "cjf", "cjg", "cjh", "cji", "caj", "caa", "cab", "cac", "cad",
            "cae", "caf", "dja", "djb", "djc", "djd", "dje", "djf", "djg", "djh",
            "dji", "daj", "daa", "dab", "dac", "dad", "dae", "daf", "eja", "ejb",
            "ejc", "ejd", "eje", "ejf", "ejg", "ejh", "eji", "eaj", "eaa", "eab",
            "eac", "ead", "eae", "eaf", "fja", "fjb", "fjc", "fjd", "fje", "fjf",
            "fjg", "fjh", "fji", "faj", "faa", "fab", "fac", "fad", "fae", "faf"
        };

        private const int CodedCharLength = 3;

        public static string EncryptText(String plainText)
        {
            try
            {
                String cryptedString = plainText.Select(plainChar => plainChar.ToString()).Select(test_string => StringUtility.GetIndexOfString(Plainarray, test_string)).Aggregate("", (current, i) => current + Codedarray[i]);

                return cryptedString;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static string DecryptText(String cryptedString)
        {
            try
            {
                String plainString = "";

                for (int i = 0; i < cryptedString.Length; i = i + CodedCharLength)
                {
                    String subString = cryptedString.Substring(i, CodedCharLength);
                    int k = StringUtility.GetIndexOfString(Codedarray, subString);
                    plainString = plainString + Plainarray[k];
                }
                return plainString;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

            if (useHashing)
            {
                MD5CryptoServiceProvider hashMd5 = new MD5CryptoServiceProvider();
                keyArray = hashMd5.ComputeHash(Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>"));
                hashMd5.Clear();
            }
            else
            {
                keyArray = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt(string cipherString, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            if (useHashing)
            {
                MD5CryptoServiceProvider hashMd5 = new MD5CryptoServiceProvider();
                keyArray = hashMd5.ComputeHash(Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>"));
                hashMd5.Clear();
            }
            else
            {
                keyArray = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();

            return Encoding.UTF8.GetString(resultArray);
        }
    }
}
