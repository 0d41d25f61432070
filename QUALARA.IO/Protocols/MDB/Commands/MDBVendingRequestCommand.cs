/*
 * Builds the vend request frame that asks a cashless device to approve the purchase of one item at
 * a given price. ToByteArray converts the price into scaled units and then writes, in order:
 * address and tag, subcommand 0x00, the price (four bytes for Level2Plus readers, two bytes
 * otherwise) and the two-byte item number. Unlike the price setup command, the conversion writes
 * back into the fields, so later calls see the converted price. IsWaitForResponse names the end
 * session reply as the one to await.
 */
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.Configuration.App.Sections.MDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands
{
    public class MDBVendingRequestCommand : IMDBCommand
    {

        #region properties

        #region private

        private byte _cashlessAddr;
        private ReaderLevelType _readerLevel;
        /// <summary>
        /// Holds the raw price until the first ToByteArray call, and the scaled price after it.
        /// </summary>
        private uint _itemPrice;
        private int _decimalPlaces;
        private uint _scaleFactor;
        private UInt16 _itemNumber;
        private StringBuilder _trace;

        #endregion

        #endregion

        #region constructor

        public MDBVendingRequestCommand(byte cashlessAddr, ReaderLevelType readerLevel, uint itemPrice, int decimalPlaces,
                                        uint scaleFactor, UInt16 itemNumber)
        {
            _cashlessAddr = cashlessAddr;
            _readerLevel = readerLevel;
            _itemPrice = itemPrice;
            _decimalPlaces = decimalPlaces;
            _scaleFactor = scaleFactor;
            _itemNumber = itemNumber;
            _trace = new StringBuilder();
        }

        #endregion

        #region methods

        public string GetTrace()
        {
            var retval = new StringBuilder();

            retval.Append(GetTag().ToString("X2")).Append(" VEND - Request\n");

            retval.Append(_trace);

            return retval.ToString();
        }

        public byte GetTag()
        {
            return MDBVendingRequestCommand.Tag;
        }

        public byte[] ToByteArray()
        {
            _trace.Clear();
            // The loops below change _itemPrice and _decimalPlaces in place and leave the decimal
            // count at 0. Price 199 with 2 places becomes 19900 once, and a repeated call does not
            // scale it again.
            var retval = new List<byte>();

            //deciaml point correction
            while (_decimalPlaces < 0)
            {
                _itemPrice = _itemPrice / 10;
                ++_decimalPlaces;
            }
            while (_decimalPlaces > 0)
            {
                _itemPrice = _itemPrice * 10;
                --_decimalPlaces;
            }

            if (_scaleFactor == 0)
            {
                _scaleFactor = 1;
            }
            // Dividing and then resetting the factor to 1 makes the division happen only once:
            // 19900 with factor 10 becomes 1990 and stays 1990 on later calls.
            _itemPrice = _itemPrice / _scaleFactor;
            _scaleFactor = 1;

            _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
            retval.Add((byte) (_cashlessAddr | GetTag()));
            // Subcommand byte 0x00; the trace line reads it back from index 1.
            retval.Add(0x00);
            _trace.Append("VEND REQUEST: ").Append(retval[1].ToString("X2")).Append("\n");

            if (_readerLevel == ReaderLevelType.Level2Plus)
            {
                // The 32-bit price goes out big-endian, e.g. 1990 = 0x000007C6 gives 00 00 07 C6,
                // followed by the item number high byte first.
                retval.Add((byte) ((_itemPrice >> 8*3) & 0xff));
                retval.Add((byte) ((_itemPrice >> 8*2) & 0xff));
                retval.Add((byte) ((_itemPrice >> 8*1) & 0xff));
                retval.Add((byte) ((_itemPrice) & 0xff));
                retval.Add((byte) (_itemNumber >> 8));
                retval.Add((byte) (_itemNumber & 0xff));
                _trace.Append("Item Price: ").Append(_itemPrice.ToString("X8")).Append("(" + _itemPrice.ToString() + ")").Append("\n");
                _trace.Append("Item Number: ").Append(_itemNumber.ToString("X4")).Append("\n");
            }
            else
            {
                // Only the low 16 bits of the price are written in this branch; higher bits are
                // dropped without a check.
                retval.Add((byte) ((_itemPrice >> 8) & 0xff));
                retval.Add((byte) ((_itemPrice) & 0xff));
                retval.Add((byte) (_itemNumber >> 8));
                retval.Add((byte) (_itemNumber & 0xff));
                _trace.Append("Item Price: ").Append(_itemPrice.ToString("X4")).Append("(" + _itemPrice.ToString() + ")").Append("\n");
                _trace.Append("Item Number: ").Append(_itemNumber.ToString("X4")).Append("\n");
            }
            return retval.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof (MDBEndSessionResponse);
        }

        #region properties

        #region public

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Same tag 0x03 as the vend outcome command, which writes a state byte where this frame
        /// writes 0x00.
        /// </summary>
        private static readonly byte Tag = 0x03;
    }
}
