/*
 * Builds the CVEND register command that writes the terminal's log configuration, a single byte
 * combining a 4-bit log level with four category flags. It is sent under tag 0F A1 with register
 * 02 53, after the base command bytes, and the constructors store the configured ZVT password on
 * the base command. GetTrace renders the same fields in hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;

namespace QUALARA.IO.Protocols.ZVT.Commands.CVEND
{
    public class ZVTConfigureLogCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = new byte[] { 0x0F, 0xA1 };
        private static byte[] Register = new byte[] { 0x02, 0x53 };
        private byte _configByte;

        public ZVTConfigureLogCommand(bool logFatals, bool logErrors, bool logWarnings, bool logDebugs, byte logLevel)
        {
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            // Bits 0-3 hold the level, masked so that 0x13 becomes 3. Fatal, error, warning and
            // debug set 0x80, 0x40, 0x20 and 0x10. Example: fatals and errors with level 3 give
            // 0x03 | 0x80 | 0x40 = 0xC3.
            this._configByte = (byte)(logLevel & 0x0F);
            if (logFatals)
            {
                _configByte |= 0x80;
            }
            if (logErrors)
            {
                _configByte |= 0x40;
            }
            if (logWarnings)
            {
                _configByte |= 0x20;
            }
            if (logDebugs)
            {
                _configByte |= 0x10;
            }
        }


        /// <summary>
        /// Takes an already combined byte as is, without masking.
        /// </summary>
        public ZVTConfigureLogCommand(byte configByte)
        {
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            this._configByte = configByte;
        }


        public override string GetTrace()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(BitConverter.ToString(GetTag()).Replace("-", ""));
            strBuilder.Append(" Read Register\n");
            strBuilder.Append(base.GetTrace());
            strBuilder.Append("Register: 0253 (Configure Log)\n");
            strBuilder.Append("Config Byte: ").Append(_configByte.ToString("X2")).Append("\n");

            return strBuilder.ToString();
        }


        public override byte[] GetTag()
        {
            return Tag;
        }

        private ZVTConfigureLogCommand()
        {
        }


        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            // Order is tag, base command bytes, register, then config byte; AddZVTLength then
            // works on the assembled list.
            apdu.AddRange(Tag);
            apdu.AddRange(base.ToByteArray());
            apdu.AddRange(Register);

            apdu.Add(_configByte);

            AddZVTLength(apdu);

            return apdu.ToArray();
        }

    }
}
