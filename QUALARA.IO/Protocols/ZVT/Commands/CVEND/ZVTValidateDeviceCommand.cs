/*
 * Builds the CVEND register command 02 52, which carries a random number supplied by the caller,
 * under tag 0F A1. The constructor stores the configured ZVT password on the base command.
 * ToByteArray writes the tag, base command bytes, register and random number bytes, then applies
 * AddZVTLength; GetTrace shows the register and random number in hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Error;

namespace QUALARA.IO.Protocols.ZVT.Commands.CVEND
{
    public class ZVTValidateDeviceCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = new byte[] { 0x0F, 0xA1 };
        private byte[] _register;
        private byte[] _randomNumber;

        public ZVTValidateDeviceCommand(byte[] randomNumber)
        {
            this._register = new byte[] { 0x02, 0x52 };
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            this._randomNumber=randomNumber;
        }

        public override string GetTrace()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(Util.ConvertToHexString(GetTag()));
            strBuilder.Append(" Read Register\n");
            strBuilder.Append(base.GetTrace());
            strBuilder.Append("Register: ").Append(Util.ConvertToHexString(_register)).Append("\n");
            strBuilder.Append("Random Number: ").Append(Util.ConvertToHexString(_randomNumber)).Append("\n");

            return strBuilder.ToString();
        }

        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            apdu.AddRange(Tag);
            apdu.AddRange(base.ToByteArray());
            apdu.AddRange(_register);
            // The random number is copied in as given, at any length. A null array makes
            // ToByteArray throw, because List.AddRange rejects null.
            apdu.AddRange(_randomNumber);

            AddZVTLength(apdu);

            return apdu.ToArray();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
