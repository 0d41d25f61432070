/*
 * Requests a reprint of receipts for one receipt number or a range. The constructor takes the
 * password from configuration and turns the numbers into byte arrays through Util. ToByteArray
 * writes tag, base-class bytes, the start number and the optional end number, then calls
 * AddZVTLength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTReprintReceiptsCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x12 };

        
        /// <summary>
        /// _to stays null when no end number is given, and ToByteArray then leaves it out.
        /// </summary>
        private byte[] _from, _to;

        public ZVTReprintReceiptsCommand(ushort from, ushort? to = null )
        {
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            // Formats the number as four zero-padded decimal digits before Util converts the
            // string, so 12 becomes "0012".
            this._from = Util.ConvertHexStringToByteArray(from.ToString("0000"));
            if(to.HasValue)
            {
                this._to = Util.ConvertHexStringToByteArray(to?.ToString("0000"));
            }
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            // Unlike the other commands, the header is written without a tag check.
            builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
            builder.Append(" Reprint Receipts\n");

            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {

            List<byte> br_buf = new List<byte>();
            br_buf.AddRange(GetTag());
            br_buf.AddRange(base.ToByteArray());
            // The start number always follows the base bytes; the end number is appended only when
            // one was given.
            br_buf.AddRange(this._from);
            if (this._to != null) {
                br_buf.AddRange(this._to);
            }
            AddZVTLength(br_buf);

            return br_buf.ToArray();
        }
    }
}
