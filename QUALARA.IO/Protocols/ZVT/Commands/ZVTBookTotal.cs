using QUALARA.Configuration;
using System;
using System.Linq;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Command for Book Total with prior Pre Authorisation (06 24h)
    /// This means that the amount is booked to the card and is deducted from the Pre Authorisation
    /// Like the normal pre authorisation, the card details are not known here
    /// </summary>
    public class ZVTBookTotal : ZVTPartialCancellationCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x24 };

        public ZVTBookTotal(String amount, ushort receiptNum) : base(amount, receiptNum)
        {
            // This runs after the base constructor, so any container the base set is replaced by
            // this booking mode value.
            var bookingMode = new TLVTag(new byte[] { 0x1F, 0x06 }, new byte[] { 0x04 /* Buchung von Anzahlung/Restbetrag */ });
            this.tlvConatainer = bookingMode.ToBERTLV();
        }

        public override String GetTrace()
        {
            var sb = new System.Text.StringBuilder();
            // Array Equals compares references. It holds only while GetTag returns this static
            // field, so a subclass with its own tag skips this heading.
            if (GetTag().Equals(Tag))
            {
                sb.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                sb.Append(" Pre Authorization Booking\n");
            }
            sb.Append(base.GetTrace());
            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
