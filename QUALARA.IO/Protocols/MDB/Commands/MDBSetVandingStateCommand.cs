/*
 * Builds the outgoing frame that reports a vend outcome (cancel, success or failure) to a cashless
 * device, and keeps a readable trace of it. The constructor only stores values. ToByteArray
 * assembles the bytes and refills the trace, so GetTrace shows field lines only after ToByteArray
 * has run. IsWaitForResponse tells the sender which reply type to wait for, and its answer depends
 * on the stored state.
 */
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands
{
    #region MDBSetVandingStateCommand

    public class MDBSetVandingStateCommand : IMDBCommand
    {
        #region properties

        #region private

        /// <summary>
        /// Combined by OR with Tag into the first byte, e.g. address 0x10 gives 0x10 | 0x03 = 0x13.
        /// </summary>
        private byte _cashlessAddr;
        private VandingState _state;
        /// <summary>
        /// Zero means no item number is sent, so the frame is two bytes long instead of four.
        /// </summary>
        private UInt16 _itemNumber;
        private StringBuilder _trace;

        #endregion
        #endregion
        #region constructor

        public MDBSetVandingStateCommand(byte cashlessAddr, VandingState state, UInt16 itemNumber = 0)
        {
            _cashlessAddr = cashlessAddr;
            _state = state;
            _itemNumber = itemNumber;
            _trace = new StringBuilder();
        }

        #endregion

        #region methods

        public string GetTrace()
        {
            var retval = new StringBuilder();

            retval.Append(GetTag().ToString("X2")).Append(" VEND - Cancel/Success/Failure\n");

            retval.Append(_trace);

            return retval.ToString();
        }

        public byte GetTag()
        {
            return MDBSetVandingStateCommand.Tag;
        }

        public byte[] ToByteArray()
        {
            // Cleared first so that repeated calls do not pile up lines from earlier encodings.
            _trace.Clear();
            var retval = new List<byte>();

            _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
            retval.Add((byte) (_cashlessAddr | GetTag()));
            retval.Add((byte) _state);
            // A state other than these three is still sent as its byte value, but it gets no trace
            // line.
            if (_state == VandingState.VendingCancel)
            {
                _trace.Append("VEND CANCEL: ").Append(((byte)_state).ToString("X2")).Append("\n");
            }
            else if (_state == VandingState.VendingSuccess)
            {
                _trace.Append("VEND SUCCESS: ").Append(((byte)_state).ToString("X2")).Append("\n");
            }
            else if (_state == VandingState.VendingFailure)
            {
                _trace.Append("VEND FAILURE: ").Append(((byte)_state).ToString("X2")).Append("\n");
            }
            if (_itemNumber != 0)
            {
                // Sent high byte first, so item 0x0102 goes out as 01 then 02.
                retval.Add((byte) (_itemNumber >> 8));
                retval.Add((byte) (_itemNumber & 0xff));
                _trace.Append("Item number: ").Append(_itemNumber.ToString("X4")).Append("\n");
            }
            return retval.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            // Only a cancel names a reply type, the vending-denied response; every other state
            // returns null.
            if (_state == VandingState.VendingCancel)
            {
                return typeof (MDBVendingDeniedResponse);
            }

            return null;
        }

        #region properties

        #region public

        public IMDBRequestResponse MDBResponse { get; set; }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Shares the value 0x03 with the vend request command, which writes 0x00 as its second
        /// byte where this frame writes the state.
        /// </summary>
        private static readonly byte Tag = 0x03;
    }
    #endregion
}
