/*
 * Turns the payment request into a pre-authorization by swapping the tag and presetting a
 * container with tags 1F15 = 80 and 1F06 = 01. Serialization is inherited from the payment
 * command, which appends its option tags after these two.
 */
using QUALARA.Configuration;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTPreAuthorizationCommand : ZVTPayCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x22 };

        public ZVTPreAuthorizationCommand(string amount)
            : base(amount)
        {
            Amount = amount;

            var cardInputTag = new TLVTag(new byte[] { 0x1F, 0x15 }, new byte[] { 0x80 });
            var paymentReceiptTag = new TLVTag(new byte[] { 0x1F, 0x06 }, new byte[] { 0x01 });

            var tempList = new List<byte>();
            tempList.AddRange(cardInputTag.ToBERTLV());
            tempList.AddRange(paymentReceiptTag.ToBERTLV());

            tlvConatainer = tempList.ToArray();
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Pre Authorization\n");

            // The inherited trace skips its Payment header because GetTag now returns this class's
            // tag array.
            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
