using System;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Completion (06 0F): das Terminal beendet ein Kommando erfolgreich.
    /// </summary>
    public class ZVTCompletionCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x0F };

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

            var cmd = new ZVTCompletionCommand();
            cmd.Parse(command, 2);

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
            builder.Append(" Completion\n");
            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
