/*
 * Builds a CVEND read-register command from a 16-bit register number. The bytes are tag 0F A1, the
 * base command bytes and the two register bytes, followed by AddZVTLength. The constructor sets no
 * password.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Error;

namespace QUALARA.IO.Protocols.ZVT.Commands.CVEND
{
    public class ZVTReadRegisterCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = new byte[] { 0x0F, 0xA1 };

        protected byte[] register;

        public ZVTReadRegisterCommand(ushort register)
        {
            // High byte first: register 0x0253 becomes 02 53.
            this.register = new byte[] { (byte)((register >> 8) & 0xFF), (byte)(register & 0xFF) };
        }


        public override string GetTrace()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(Util.ConvertToHexString(GetTag()));
            strBuilder.Append(" Read Register\n");
            strBuilder.Append(base.GetTrace());
            strBuilder.Append("Register: ").Append(Util.ConvertToHexString(register));

            return strBuilder.ToString();
        }


        public override byte[] GetTag()
        {
            return Tag;
        }


        private ZVTReadRegisterCommand()
        {
        }


        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            // Calls GetTag() rather than using Tag directly, so a subclass that overrides GetTag
            // changes the prefix.
            apdu.AddRange(this.GetTag());
            apdu.AddRange(base.ToByteArray());
            apdu.AddRange(register);

            AddZVTLength(apdu);

            return apdu.ToArray();
        }

    }
}
