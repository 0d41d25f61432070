/*
 * Software update request with no fields of its own. ToByteArray writes the tag, then whatever the
 * base class serializes, then calls AddZVTLength; the trace adds a title line before the base
 * trace.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTSoftwareUpdateCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x08, 0x10 };

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            // The header is always written, with no tag check.
            builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
            builder.Append(" Software Update\n");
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
            // Any base-class field set by a caller ends up here; this class sets none itself.
            br_buf.AddRange(base.ToByteArray());
            AddZVTLength(br_buf);

            return br_buf.ToArray();
        }
    }
}
