/*
 * Sends the reset-terminal request: the 06 18 tag followed by whatever base fields are set, which
 * this class leaves at their defaults.
 */
using QUALARA.Configuration;
using QUALARA.Error;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTResetTerminalCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x18 };

        public ZVTResetTerminalCommand()
        {
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(GetTag().ConvertToHexString());
            sb.Append(" Reset Terminal\n");

            sb.Append(base.GetTrace());

            return sb.ToString();

        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            var dataFields = new List<byte>();
            dataFields.AddRange(GetTag());

            // Base fields are appended before AddZVTLength, the last step before returning.
            dataFields.AddRange(base.ToByteArray());

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
