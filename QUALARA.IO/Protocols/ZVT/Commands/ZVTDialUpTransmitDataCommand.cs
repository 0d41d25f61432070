using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Transmit Data (06 D9) des Wählverbindungsmodus (Terminal -> Kasse).
    /// </summary>
    public class ZVTDialUpTransmitDataCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xD9 };

        /// <summary>
        /// Zu übertragende Daten
        /// </summary>
        public byte[] TransmitData { get; private set; }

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

            var cmd = new ZVTDialUpTransmitDataCommand();
            cmd.TransmitData = new byte[command.Length - 2];
            Array.Copy(command, 2, cmd.TransmitData, 0, cmd.TransmitData.Length);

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
            builder.Append(" Transmit Data\n");

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
