/*
 * Sends the turnover-totals request: the 06 10 tag followed by the base fields, among which the
 * constructor sets the password taken from the configuration.
 */
using QUALARA.Configuration.App;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTSendTurnoverTotalsCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x10 };

        public ZVTSendTurnoverTotalsCommand()
        {
            password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Send Turnover Totals\n");

            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            var dataFields = new List<byte>();
            dataFields.AddRange(GetTag());

            // The password set in the constructor reaches the frame only through base
            // serialization.
            dataFields.AddRange(base.ToByteArray());

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
