/*
 * Builds the CVEND register command that asks the terminal to send its log, under tag 0F A1 and
 * register 02 54. The constructor stores the configured ZVT password, the config byte and three
 * optional byte arrays. ToByteArray writes them after the base command bytes and the register, and
 * GetTrace prints each field that is present in hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;

namespace QUALARA.IO.Protocols.ZVT.Commands.CVEND
{
    public class ZVTSendLogCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = new byte[] { 0x0F, 0xA1 };
        private static byte[] Register = new byte[] { 0x02, 0x54 };
        private byte _configByte;
        private byte[] _ipAddr;
        private byte[] _port;
        private byte[] _token;

        /// <summary>
        /// IP address, port and token are raw byte arrays passed through unchanged; any of them may
        /// be null to leave it out.
        /// </summary>
        public ZVTSendLogCommand(byte configByte, byte[] ipAddr=null, byte[] port=null, byte[] token=null)
        {
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            this._configByte = configByte;
            this._ipAddr = ipAddr;
            this._port = port;
            this._token = token;
        }

        public override string GetTrace()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(BitConverter.ToString(GetTag()).Replace("-", ""));
            strBuilder.Append(" Read Register\n");
            strBuilder.Append(base.GetTrace());
            strBuilder.Append("Register: 0254 (Send Log)\n");
            strBuilder.Append("Config Byte: ").Append(_configByte.ToString("X2")).Append("\n");
            if(_ipAddr != null)
            {
                strBuilder.Append("IP Address: ").Append(QUALARA.Configuration.Util.ConvertToHexString(_ipAddr)).Append("\n");
            }
            if (_port != null)
            {
                strBuilder.Append("Port: ").Append(QUALARA.Configuration.Util.ConvertToHexString(_port)).Append("\n");
            }
            if (_token != null)
            {
                strBuilder.Append("Token: ").Append(QUALARA.Configuration.Util.ConvertToHexString(this._token)).Append("\n");
            }

            return strBuilder.ToString();
        }


        public override byte[] GetTag()
        {
            return Tag;
        }

        private ZVTSendLogCommand()
        {
        }


        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            apdu.AddRange(Tag);
            apdu.AddRange(base.ToByteArray());
            apdu.AddRange(Register);

            // The config byte always follows the register. The optional fields come after it in
            // the order IP address, port, token, joined with no tag or length of their own, so a
            // field's position depends on which earlier fields are present. Example: config 0x01
            // with port 1F 90 and no IP gives 01 1F 90.
            apdu.Add(_configByte);

            if(_ipAddr != null)
            {
                apdu.AddRange(_ipAddr);
            }
            if (_port != null)
            {
                apdu.AddRange(_port);
            }
            if (_token != null)
            {
                apdu.AddRange(_token);
            }

            AddZVTLength(apdu);

            return apdu.ToArray();
        }
    }
}
