/*
 * Converts raw TSE data into managed values. Pointer-and-length pairs from native result structs
 * become byte arrays, Base64, UTF-8 or hex strings, or integers. The transaction result structs
 * from start, update and finish become TransactionResult objects. Each pointer reader copies
 * exactly the given number of bytes, and each one treats a zero length as "nothing to read".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using static PosDeviceListener.Tse.TseNativeApi;

namespace PosDeviceListener.Tse
{
    public static class Extensions
    {
        /// <summary>
        /// Copies length elements starting at index into a new array; Array.Copy throws if the
        /// range runs past the end of data.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Reads up to four bytes as a big-endian unsigned number, e.g. {0x01, 0x02} gives 0x0102 =
        /// 258.
        /// </summary>
        public static uint ToUint(this IEnumerable<byte> toConvert)
        {
            List<byte> toWork = toConvert.ToList();

            // Empty input and input longer than four bytes both give 0, so 0 cannot tell "no data"
            // apart from a real zero.
            if (toWork.Count == 0 || toWork.Count > 4)
                return 0;

            uint ret = 0;

            foreach (byte a in toWork)
            {
                ret <<= 8;
                ret |= a;
            }

            return ret;
        }

        /// <summary>
        /// The serial number is copied out of native memory and hex-encoded, and the signature is
        /// Base64-encoded. Only this start overload also sets TransactionId.
        /// </summary>
        public static TransactionResult ToResult(this se_start_transaction_result_t resultT, int result = 0)
        {
            var helper = new byte[resultT.serialNumberLength];
            Marshal.Copy(resultT.serialNumber, helper, 0, Convert.ToInt32(resultT.serialNumberLength));
            return new TransactionResult
            {
                SerialNumber = ToHexString(helper),
                SignatureValue = CharStarStarToB64String(ref resultT.signatureValue, resultT.signatureValueLength),
                LogTime = resultT.logTime,
                SignatureCounter = Convert.ToInt32(resultT.signatureCounter),
                TransactionId = Convert.ToInt32(resultT.transactionNumber),
            };
        }

        /// <summary>
        /// Unlike the start overload, TransactionId is left at its default of 0.
        /// </summary>
        public static TransactionResult ToResult(this se_update_transaction_result_t resultT, int result = 0)
        {
            var helper = new byte[resultT.serialNumberLength];
            Marshal.Copy(resultT.serialNumber, helper, 0, Convert.ToInt32(resultT.serialNumberLength));
            return new TransactionResult
            {
                SerialNumber = ToHexString(helper),
                SignatureValue = CharStarStarToB64String(ref resultT.signatureValue, resultT.signatureValueLength),
                LogTime = resultT.logTime,
                SignatureCounter = Convert.ToInt32(resultT.signatureCounter),
            };
        }

        /// <summary>
        /// Same mapping as the update overload; TransactionId stays 0.
        /// </summary>
        public static TransactionResult ToResult(this se_finish_transaction_result_t resultT, int result = 0)
        {
            var helper = new byte[resultT.serialNumberLength];
            Marshal.Copy(resultT.serialNumber, helper, 0, Convert.ToInt32(resultT.serialNumberLength));
            return new TransactionResult
            {
                SerialNumber = ToHexString(helper),
                SignatureValue = CharStarStarToB64String(ref resultT.signatureValue, resultT.signatureValueLength),
                LogTime = resultT.logTime,
                SignatureCounter = Convert.ToInt32(resultT.signatureCounter)
            };
        }

        /// <summary>
        /// Reads the bytes in the machine's byte order through BitConverter.ToInt64. A zero length
        /// returns 0 without touching the pointer.
        /// </summary>
        public static long CharStarStarToInt(ref IntPtr in_ptr, ulong in_length)
        {
            long ret = 0;
            var toWork = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, toWork, 0, (int)in_length);
                ret = BitConverter.ToInt64(toWork, 0);
            }
            return ret;
        }

        /// <summary>
        /// A zero length returns an empty string and the pointer is never read.
        /// </summary>
        public static string CharStarStarToB64String(ref IntPtr in_ptr, ulong in_length)
        {
            string ret = "";
            var toWork = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, toWork, 0, (int)in_length);
                ret = Convert.ToBase64String(toWork);
            }
            return ret;
        }

        /// <summary>
        /// Gives lowercase hex with two digits per byte, e.g. {0x0A, 0xFF} gives "0aff"; the
        /// builder is pre-sized to exactly that length.
        /// </summary>
        public static string ToHexString(this byte[] ba)
        {
            StringBuilder sb = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A zero length decodes an empty array, giving an empty string.
        /// </summary>
        public static string CharStarStarToString(ref IntPtr in_ptr, ulong in_length)
        {
            byte[] toWork = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, toWork, 0, (int)in_length);
            }
            return Encoding.UTF8.GetString(toWork);
        }

        /// <summary>
        /// Always returns an array of in_length bytes; a zero length gives an empty array.
        /// </summary>
        public static byte[] CharStarStarToByteArray(ref IntPtr in_ptr, ulong in_length)
        {
            byte[] toWork = new byte[in_length];
            if (in_length > 0)
            {
                Marshal.Copy(in_ptr, toWork, 0, (int)in_length);
            }
            return toWork;
        }
    }
}
