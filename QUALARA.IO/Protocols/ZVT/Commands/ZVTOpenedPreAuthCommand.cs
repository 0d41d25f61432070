/*
 * Request for opened pre-authorizations. It fixes the receipt number to two 0xFF bytes and
 * serializes as tag, then base-class bytes, followed by AddZVTLength. The trace adds a title line
 * in front of the base trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTOpenedPreAuthCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x23 };

        public ZVTOpenedPreAuthCommand()
        {
            // The only field this class sets. ToByteArray hands it to the base serialization
            // together with anything else set on the base class.
            this.receiptNum = new byte[] { 0xff, 0xff };
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            if (GetTag().Equals(Tag))
            {
                builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                builder.Append(" Opened Pre Authorizations\n");
            }

            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            List<byte> br_buf = new List<byte>();
            br_buf.AddRange(GetTag());
            // Base bytes follow the tag directly; AddZVTLength then works on the combined buffer.
            br_buf.AddRange(base.ToByteArray());
            AddZVTLength(br_buf);

            return br_buf.ToArray();
        }
    }
}
