using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Receive Data (06 DA) des Wählverbindungsmodus (Terminal -> Kasse).
    /// </summary>
    public class ZVTDialUpReceiveDataCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xDA };

        public static IZVTCommand ParseStatic(byte[] command)
        {
            if (command == null || command.Length < 2)
            {
                return null;
            }

            if (command[0] != Tag[0] || command[1] != Tag[1])
            {
                return null;
            }

            var cmd = new ZVTDialUpReceiveDataCommand();

            return cmd;
        }

        public override IZVTCommand Parse(byte[] command)
        {
            return ParseStatic(command);
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
            builder.Append(" Receive Data\n");

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
