/*
 * Parses a print-line frame coming from the terminal: two tag bytes, one attribute byte, then text
 * in the encoding named by the configuration. Parse delegates to ParseStatic and returns a new
 * object rather than filling the current one. GetTrace shows the attribute and the text kept in a
 * private trace buffer.
 */
using System;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.Log;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTPrintLineCommand : ZVTBaseCommand
    {
        public readonly static byte[] Tag = { 0x06, 0xD1 };

        public byte Charset { get; private set; }
        public string Text { get; private set; }

        private StringBuilder _trace;

        public ZVTPrintLineCommand(byte charSet)
        {
            Charset = charSet;
            _trace = new StringBuilder();
        }

        public static IZVTCommand ParseStatic(byte[] command)
        {
            // Three bytes is the minimum, tag plus attribute; the text itself may be empty.
            if (command.Length < 3)
                return null;

            if (command[0] != Tag[0] || command[1] != Tag[1])
                return null;

            var printLine = new ZVTPrintLineCommand(command[2]);
            var textEncoding = Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding);

            var text = "";
            if (command.Length > 3)
                text = textEncoding.GetString(command, 3, command.Length - 3);

            // The trace records the text before the newline is added, while Text always ends with
            // one.
            printLine._trace.Append("Text: ").Append(text);

            text += "\n";

            printLine.Text = text;

            return printLine;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            if (GetTag().Equals(Tag))
            {
                sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
                sb.Append(" Print Line\n");
            }

            // Only the attribute and the stored text are traced; base fields are not.
            sb.Append("Attribute: ").Append(Charset.ToString("X2")).Append("\n");
            sb.Append(_trace);

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override IZVTCommand Parse(byte[] command)
        {
            return ParseStatic(command);
        }
    }
}
