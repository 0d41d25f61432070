/*
 * Sends the print-system-configuration request, a bare 06 1A tag with no data fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTPrintSystemConfigCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x1A };

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Print System Configuration\n");

            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        /// <summary>
        /// Base fields are not serialized here: the list holds only the tag before AddZVTLength, so
        /// any fields set on the base are ignored.
        /// </summary>
        public override byte[] ToByteArray()
        {
            var list = new List<byte>();
            list.AddRange(GetTag());
            AddZVTLength(list);

            return list.ToArray();
        }
    }
}
