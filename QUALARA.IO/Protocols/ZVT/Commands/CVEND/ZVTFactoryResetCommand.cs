/*
 * Builds the CVEND register command for a factory reset: tag 0F A1, the base command bytes, and
 * register 02 55, with no further data. The constructor stores the configured ZVT password on the
 * base command. GetTrace prints the tag in hex, the base trace and the register name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;

namespace QUALARA.IO.Protocols.ZVT.Commands.CVEND
{
    public class ZVTFactoryResetCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = new byte[] { 0x0F, 0xA1 };
        private static byte[] Register = new byte[] { 0x02, 0x55 };

        public ZVTFactoryResetCommand()
        {
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
        }


        public override string GetTrace()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(Util.ConvertToHexString(GetTag()));
            strBuilder.Append(" Read Register\n");
            strBuilder.Append(base.GetTrace());
            strBuilder.Append("Register: 0255 (Factory Reset)\n");

            return strBuilder.ToString();
        }


        public override byte[] GetTag()
        {
            return Tag;
        }


        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            apdu.AddRange(Tag);
            apdu.AddRange(base.ToByteArray());
            apdu.AddRange(Register);

            // AddZVTLength runs last, after the register, so it works on the complete list.
            AddZVTLength(apdu);

            return apdu.ToArray();
        }
    }
}
