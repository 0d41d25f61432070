/*
 * Sets the terminal's date and time from a DateTime. The constructor packs each component as two
 * decimal digits per byte into the base-class time and extDate fields and takes the password from
 * configuration. ToByteArray writes the tag, then the base-class bytes, then calls AddZVTLength.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTSetDateTimeCommand : ZVTBaseCommand
    {

        public static readonly byte[] Tag = { 0x06, 0x91 };

        public ZVTSetDateTimeCommand(DateTime dateTime)
        {
            this.password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            // Each value is stored as tens digit in the high nibble and ones digit in the low
            // nibble. Hour 23 gives 0x23, and minute 59 gives 0x59. The year keeps only its offset
            // from 2000, which fits two digits only for offsets 0 to 99.
            byte year = (byte)(((dateTime.Year - 2000) / 10 << 4) | ((dateTime.Year - 2000) % 10));
            byte month = (byte)(((dateTime.Month / 10) << 4) | (dateTime.Month % 10));
            byte day = (byte)(((dateTime.Day / 10) << 4) | (dateTime.Day % 10));
            byte hour = (byte)(((dateTime.Hour / 10) << 4) | (dateTime.Hour % 10));
            byte minute = (byte)(((dateTime.Minute / 10) << 4) | (dateTime.Minute % 10));
            byte second = (byte)(((dateTime.Second / 10) << 4) | (dateTime.Second % 10));

            // Hour, minute and second go into time; year, month and day go into extDate, in that
            // order.
            this.time = new byte[] { hour, minute, second };
            this.extDate = new byte[] { year, month, day};
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
			// This header is produced by Util, not by BitConverter as in the other commands.
			builder.Append(Util.ConvertToHexString(GetTag()));
            builder.Append(" Set Date and Time in PT\n");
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
            br_buf.AddRange(Tag);
            // The date and time reach the output only through the base-class serialization of time
            // and extDate.
            br_buf.AddRange(base.ToByteArray());
            AddZVTLength(br_buf);

            return br_buf.ToArray();
        }
    }
}
