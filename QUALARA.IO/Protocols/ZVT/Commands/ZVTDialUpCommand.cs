using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Dial-Up (06 D8) des Wählverbindungsmodus (Terminal -> Kasse).
    /// </summary>
    public class ZVTDialUpCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xD8 };

        /// <summary>
        /// Kennung der Gegenstelle (erstes Datenbyte)
        /// </summary>
        public int AddressId { get; private set; }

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

            var cmd = new ZVTDialUpCommand();
            if (command.Length > 2)
            {
                cmd.AddressId = command[2];
            }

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
            builder.Append(" Dial-Up\n");

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
