using System;
using System.Runtime.InteropServices;
using PosDeviceListener.Tse;
using Xunit;

namespace PosDeviceListener.Tests
{
    /// <summary>
    /// Umsetzung der nativen TSE-Ergebnisse (Extensions), auf der jede Transaktionsroute ruht.
    /// </summary>
    public class ExtensionsTests
    {
        private static IntPtr Native(byte[] data)
        {
            var pointer = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, pointer, data.Length);
            return pointer;
        }

        [Fact]
        public void ToResult_MapsSerialToHexSignatureToBase64AndTheCounters()
        {
            var serial = new byte[] { 0x0A, 0xFF, 0x10 };
            var signature = new byte[] { 1, 2, 3, 250 };
            var native = new TseNativeApi.se_start_transaction_result_t
            {
                logTime = 1700000000,
                serialNumber = Native(serial),
                serialNumberLength = 3,
                signatureCounter = 42,
                signatureValue = Native(signature),
                signatureValueLength = 4,
                transactionNumber = 7
            };

            var result = native.ToResult();

            Assert.Equal("0aff10", result.SerialNumber);
            Assert.Equal(Convert.ToBase64String(signature), result.SignatureValue);
            Assert.Equal(42, result.SignatureCounter);
            Assert.Equal(7, result.TransactionId);
            Assert.Equal(1700000000, result.LogTime);
            Marshal.FreeHGlobal(native.serialNumber);
            Marshal.FreeHGlobal(native.signatureValue);
        }

        [Fact]
        public void ToResult_OfAnUnfilledResultThrows_SoTheRoutesAnswerMinusOne()
        {
            var empty = new TseNativeApi.se_finish_transaction_result_t();

            Assert.ThrowsAny<Exception>(() => empty.ToResult(-5009));
        }

        [Fact]
        public void ToUint_ReadsBigEndianUpToFourBytes()
        {
            Assert.Equal(0x01020304u, new byte[] { 1, 2, 3, 4 }.ToUint());
            Assert.Equal(0u, new byte[] { 1, 2, 3, 4, 5 }.ToUint());
            Assert.Equal(0u, new byte[0].ToUint());
        }
    }
}
