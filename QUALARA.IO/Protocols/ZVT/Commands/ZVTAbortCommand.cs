using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Abort (06 1E): das Terminal bricht ein Kommando ab. Erstes Datenbyte ist der Result-Code,
    /// danach folgen bei "offene Vorautorisierungen" (06 23) die Belegnummern als BMP 87.
    /// </summary>
    public class ZVTAbortCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x1E };

        public byte ErrorCode { get; private set; }

        public List<int> OpenedPreAuthorizations { get; private set; }

        public ZVTAbortCommand()
        {
            OpenedPreAuthorizations = new List<int>();
        }

        public static IZVTCommand ParseStatic(byte[] command)
        {
            if (command.Length < 2)
            {
                return null;
            }

            if (command[0] != Tag[0] || command[1] != Tag[1])
            {
                return null;
            }

            var cmd = new ZVTAbortCommand();
            if (command.Length > 2)
            {
                cmd.ErrorCode = command[2];
            }

            // Belegnummern (BMP 87, 2 Byte BCD) der offenen Vorautorisierungen
            for (int i = 3; i + 2 < command.Length && command[i] == 0x87; i += 3)
            {
                int receiptNo;
                if (int.TryParse(command[i + 1].ToString("X2") + command[i + 2].ToString("X2"), out receiptNo))
                {
                    cmd.OpenedPreAuthorizations.Add(receiptNo);
                }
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
            builder.Append(" Abort\n");
            builder.Append("Error Code: ").Append(ErrorCode.ToString("X2")).Append("\n");

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
