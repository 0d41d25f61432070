/*
 * Builds the setup frame that sends the maximum and minimum prices to a cashless device.
 * ToByteArray first converts both stored prices into the device's scaled units by shifting the
 * decimal point and dividing by the scale factor. Level2Plus readers then get four-byte prices
 * plus a currency code; all other levels get two-byte prices. The trace is rebuilt with the frame
 * at each call, so before the first encoding GetTrace shows only its header. IsWaitForResponse
 * returns null, so no reply type is named.
 */
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.Configuration.App.Sections.MDB;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands
{
    public class MDBSetupMaxMinPricesCommand : IMDBCommand
    {

        #region properties

        #region private

        private byte _cashlessAddr;
        private ReaderLevelType _readerLevel;
        private uint _minValue;
        private uint _maxValue;
        /// <summary>
        /// Number of places to shift both prices: each positive step multiplies by ten, and each
        /// negative step divides by ten and drops the remainder.
        /// </summary>
        private int _decimalPlaces;
        /// <summary>
        /// Divisor applied after the decimal shift; a value of zero is replaced by 1 before use.
        /// </summary>
        private uint _scaleFactor;
        private ushort _baseCurrency;
        private StringBuilder _trace;

        #endregion

        #endregion

        #region constructor

        public MDBSetupMaxMinPricesCommand(byte cashlessAddr, ReaderLevelType readerLevel,
                                           uint MinValue, uint MaxValue, int decimalPlaces, uint scaleFactor, ushort baseCurrency)
        {
            _cashlessAddr = cashlessAddr;
            _readerLevel = readerLevel;
            _minValue = MinValue;
            _maxValue = MaxValue;
            _decimalPlaces = decimalPlaces;
            _scaleFactor = scaleFactor;
            _baseCurrency = baseCurrency;
            _trace = new StringBuilder();
        }

        #endregion

        #region methods

        public string GetTrace()
        {
            var retval = new StringBuilder();

            retval.Append(GetTag().ToString("X2")).Append(" SETUP\n");

            retval.Append(_trace);

            return retval.ToString();
        }

        public byte GetTag()
        {
            return MDBSetupMaxMinPricesCommand.Tag;
        }

        public byte[] ToByteArray()
        {
            _trace.Clear();
            var retval = new List<byte>();
            uint maxValue, minValue;
            ushort currencyCode;

            // Works on local copies, so the stored prices stay unchanged and repeated calls give
            // the same frame.
            maxValue = _maxValue;
            minValue = _minValue;
            // Example: max 250 with decimalPlaces 2 becomes 25000, and with scale factor 10 it is
            // sent as 2500 (0x09C4). With decimalPlaces -1, 255 becomes 25.
            int decimalPlaces = _decimalPlaces;

            //deciaml point correction
            while (decimalPlaces < 0)
            {
                maxValue = maxValue / 10;
                minValue = minValue / 10;
                ++decimalPlaces;
            }
            while (decimalPlaces > 0)
            {
                maxValue = maxValue * 10;
                minValue = minValue * 10;
                --decimalPlaces;
            }

            if (_scaleFactor == 0)
            {
                // The replacement is written back into the field, so it persists for later calls;
                // it keeps the divisions below from dividing by zero.
                _scaleFactor = 1;
            }
            maxValue = maxValue / _scaleFactor;
            minValue = minValue / _scaleFactor;

            _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
            retval.Add((byte) (_cashlessAddr | GetTag()));
            _trace.Append("01 Max / Min Prices\n");
            retval.Add(0x01);

            // Level2Plus readers receive 32-bit prices, most significant byte first, followed by a
            // two-byte currency code.
            if (_readerLevel == ReaderLevelType.Level2Plus)
            {
                _trace.Append("Maximum Price: ").Append(maxValue.ToString("X8")).Append("\n");
                retval.Add((byte) ((maxValue >> 8*3) & 0xff));
                retval.Add((byte) ((maxValue >> 8*2) & 0xff));
                retval.Add((byte) ((maxValue >> 8*1) & 0xff));
                retval.Add((byte) ((maxValue) & 0xff));
                _trace.Append("Minimum Price: ").Append(minValue.ToString("X8")).Append("\n");
                retval.Add((byte) ((minValue >> 8*3) & 0xff));
                retval.Add((byte) ((minValue >> 8*2) & 0xff));
                retval.Add((byte) ((minValue >> 8*1) & 0xff));
                retval.Add((byte) ((minValue) & 0xff));
                // Sets 0x1000 on top of the base currency by OR, e.g. 0x0123 becomes 0x1123.
                currencyCode = (ushort)(0x1000 | _baseCurrency);
                _trace.Append("Currency Code: ").Append(currencyCode.ToString("X4")).Append("\n");
                retval.Add((byte) ((currencyCode >> 8) & 0xff));
                retval.Add((byte) ((currencyCode) & 0xff));
            }
            else
            {
                // Other levels take 16-bit prices. The modulo keeps only the low 16 bits, so
                // 0x12345 is sent as 0x2345.
                maxValue = maxValue % 0x10000;
                minValue = minValue % 0x10000;
                _trace.Append("Maximum Price: ").Append(maxValue.ToString("X4")).Append("\n");
                retval.Add((byte) ((maxValue >> 8) & 0xff));
                retval.Add((byte) ((maxValue) & 0xff));
                _trace.Append("Minimum Price: ").Append(minValue.ToString("X4")).Append("\n");
                retval.Add((byte) ((minValue >> 8) & 0xff));
                retval.Add((byte) ((minValue) & 0xff));
            }

            return retval.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return null;
        }

        #region properties

        #region public

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Shares 0x01 with the config data setup command; the subcommand byte 0x01 written after
        /// it tells the two apart.
        /// </summary>
        private static readonly byte Tag = 0x01;
    }
}
