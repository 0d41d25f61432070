/*
 * Converts native TSE results and raw byte buffers into managed values. The ToResult overloads
 * copy a serial number from unmanaged memory into a lowercase hex string and the signature into
 * Base64 through CharStarStarToB64String, then fill a TransactionResult. The CharStarStar helpers
 * all copy in_length bytes from a native pointer; they differ only in how they read those bytes.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Fenviza.TcpServices.Tse
{
    public static class Extensions
    {
        /// <summary>
        /// Returns a new array of length elements starting at index; Array.Copy throws if index
        /// plus length runs past the end of the source.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
        /// <summary>
        /// Reads up to four bytes as a big-endian unsigned integer. Each byte shifts the total left
        /// eight bits, so {0x01, 0x02} gives 0x0102 = 258. Empty input and input longer than four
        /// bytes both return 0, which looks the same as a real zero.
        /// </summary>
        public static UInt32 ToUint(this IEnumerable<Byte> toConvert)
        {
            var toProcess = toConvert.ToList();
            if (toProcess.ToList().Count == 0 || toProcess.ToList().Count > 4)
            {
                return 0;
            }
            UInt32 result = 0;
            foreach (var b in toProcess)
            {
                result = result << 8;
                result |= b;
            }
            return result;
        }

        public static TransactionResult ToResult(this TseNativeApi.se_start_transaction_result_t resultT, int result = 0)
        {
            var sn = new byte[resultT.serialNumberLength];
            // serialNumberLength sizes the buffer; Convert.ToInt32 throws OverflowException if the
            // length exceeds int.MaxValue.
            Marshal.Copy(resultT.serialNumber, sn, 0, Convert.ToInt32(resultT.serialNumberLength));

            // Only the start result carries a transaction number; the update and finish overloads
            // leave TransactionId at its default of 0.
            return new TransactionResult
            {
                SerialNumber = sn.ToHexString(),
                SignatureValue = CharStarStarToB64String(ref resultT.signatureValue, resultT.signatureValueLength),
                LogTime = resultT.logTime,
                SignatureCounter = Convert.ToInt32(resultT.signatureCounter),
                TransactionId = Convert.ToInt32(resultT.transactionNumber)
            };
        }

        public static TransactionResult ToResult(this TseNativeApi.se_update_transaction_result_t resultT, int result = 0)
        {
            var sn = new byte[resultT.serialNumberLength];
            Marshal.Copy(resultT.serialNumber, sn, 0, Convert.ToInt32(resultT.serialNumberLength));

            return new TransactionResult
            {
                SerialNumber = sn.ToHexString(),
                SignatureValue = CharStarStarToB64String(ref resultT.signatureValue, resultT.signatureValueLength),
                LogTime = resultT.logTime,
                SignatureCounter = Convert.ToInt32(resultT.signatureCounter)
            };
        }

        public static TransactionResult ToResult(this TseNativeApi.se_finish_transaction_result_t resultT, int result = 0)
        {
            var sn = new byte[resultT.serialNumberLength];
            Marshal.Copy(resultT.serialNumber, sn, 0, Convert.ToInt32(resultT.serialNumberLength));

            return new TransactionResult
            {
                SerialNumber = sn.ToHexString(),
                SignatureValue = CharStarStarToB64String(ref resultT.signatureValue, resultT.signatureValueLength),
                LogTime = resultT.logTime,
                SignatureCounter = Convert.ToInt32(resultT.signatureCounter)
            };
        }

        /// <summary>
        /// Reads the copied bytes as a 64-bit integer in the machine's byte order. A zero length
        /// returns 0, and a length below eight makes BitConverter.ToInt64 throw.
        /// </summary>
        public static Int64 CharStarStarToInt(ref IntPtr in_ptr, UInt64 in_length)
        {
            Int64 retVal = 0;
            var bytesData = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, bytesData, 0, (int)in_length);
                retVal = BitConverter.ToInt64(bytesData, 0);
            }
            return retVal;
        }

        /// <summary>
        /// Returns an empty string for a zero length, otherwise the Base64 encoding of the copied
        /// bytes.
        /// </summary>
        public static string CharStarStarToB64String(ref IntPtr in_ptr, UInt64 in_length)
        {
            string retVal = "";
            var bytesData = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, bytesData, 0, (int)in_length);
                retVal = Convert.ToBase64String(bytesData);
            }
            return retVal;
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, so {0x0A, 0xFF} gives "0aff"; an empty
        /// array gives an empty string.
        /// </summary>
        public static string ToHexString(this byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Decodes the copied bytes as UTF-8; a zero length yields an empty string.
        /// </summary>
        public static string CharStarStarToString(ref IntPtr in_ptr, UInt64 in_length)
        {
            var bytesData = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, bytesData, 0, (int)in_length);
            }
            return Encoding.UTF8.GetString(bytesData);
        }

        /// <summary>
        /// Returns the copied bytes, or an empty array when in_length is 0.
        /// </summary>
        public static byte[] CharStarStarToByteArray(ref IntPtr in_ptr, UInt64 in_length)
        {
            var bytesData = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, bytesData, 0, (int)in_length);
            }
            return bytesData;
        }
    }




}
