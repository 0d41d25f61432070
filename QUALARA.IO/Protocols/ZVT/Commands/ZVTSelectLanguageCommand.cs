/*
 * Sends the select-language request: the 08 30 tag and one language byte, with no base fields and
 * no base trace.
 */
using QUALARA.Configuration;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTSelectLanguageCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x08, 0x30 };

        public enum ZVTLanguage
        {
            German = 0x00,
            English = 0x01,
            French = 0x02,
            Italian = 0x03,
            Czech = 0x07,
            Swedish = 0x08,
            Dutch = 0x09,
            Polish = 0x0A,
            Slovak = 0x0B,
            Norwegian = 0x12,
            Romanian = 0x13,
            Unknown = 0xFF
        }

        private byte _language;

        public ZVTSelectLanguageCommand(ZVTLanguage language)
        {
            _language = (byte)language;
        }

        /// <summary>
        /// Accepts any raw byte, including values not listed in ZVTLanguage.
        /// </summary>
        public ZVTSelectLanguageCommand(byte zvtLanguageByte)
        {
            _language = zvtLanguageByte;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(GetTag().ConvertToHexString());
            sb.Append(" Select Language\n");

            // The trace shows only the tag line; the chosen language byte is not included.
            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            var dataFields = new List<byte>();
            dataFields.AddRange(Tag);
            // The language byte is the only data, so AddZVTLength is applied to the tag plus this
            // one byte.
            dataFields.Add(_language);

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
