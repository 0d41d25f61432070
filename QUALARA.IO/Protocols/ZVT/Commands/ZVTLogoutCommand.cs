/*
 * Logout message that carries no data. ToByteArray writes only the two tag bytes and passes them
 * to AddZVTLength, and IsWaitForConclusion always returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTLogoutCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x02 };

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            // The check compares the same array reference that GetTag returns, so the "0602
            // Logout" header is written.
            if (GetTag().Equals(Tag))
            {
                builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                builder.Append(" Logout\n");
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
            // Base-class fields are not serialized here, so any value set on them does not reach
            // the output.
            br_buf.AddRange(Tag);
            AddZVTLength(br_buf);

            return br_buf.ToArray();
        }

        public override bool IsWaitForConclusion
        {
            get
            {
                return false;
            }
        }
    }
}
