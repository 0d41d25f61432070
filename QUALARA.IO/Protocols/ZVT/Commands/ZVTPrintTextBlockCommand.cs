/*
 * Parses a text-block print frame from the terminal into printable text plus a charset and a
 * last-block flag. The base parser reads the data after the two tag bytes into the TLV container.
 * ParseStatic then reads tag 14 for the charset and walks the nested 25 container, joining every
 * 07 line and noting a 09 end marker.
 */
using System;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Log;
using System.Linq;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTPrintTextBlockCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xD3 };

        public byte Charset { get; private set; }
        public string Text { get; private set; }

        /// <summary>
        /// Set when the 25 container holds tag 09 with the single byte FF.
        /// </summary>
        public bool LastReceiptBlock { get; set; }

        public ZVTPrintTextBlockCommand()
        {

        }

        public static IZVTCommand ParseStatic(byte[] command)
        {
            if (command.Length < 4)
                return null;

            if (command[0] != Tag[0] || command[1] != Tag[1])
                return null;

            var printLine = new ZVTPrintTextBlockCommand();

            printLine.Parse(command, 2);

            // Text starts empty, so a frame without tag 25 yields an empty string rather than
            // null.
            printLine.Text = "";

            var tlvList = new TLVList(printLine.tlvConatainer);

            var tag14 = tlvList.GetTag(0x14);

            // The charset is taken only from a one-byte value; otherwise it stays 0.
            if (tag14 != null && tag14.Value.Length == 1)
                printLine.Charset = tag14.Value[0];

            var tag25 = tlvList.GetTag(0x25);

            if (tag25 == null)
                return printLine;

            var tag25List = new TLVList(tag25.Value);

            var textEncoding = Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding);

            foreach (TLVTag tag in tag25List)
            {
                if (tag.TagEquals(0x07))
                {
                    // Each 07 entry becomes one line with a trailing newline, in container order.
                    var text = textEncoding.GetString(tag.Value, 0, tag.Value.Length) + "\n";

                    printLine.Text += text;
                }

                if (tag.TagEquals(0x09) && tag.Value.Length == 1 && tag.Value[0] == 0xFF)
                    printLine.LastReceiptBlock = true;
            }

            return printLine;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            if (GetTag().Equals(ZVTPrintTextBlockCommand.Tag))
            {
                sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
                sb.Append(" Print Text Block\n");
            }

            sb.Append(base.GetTrace());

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
