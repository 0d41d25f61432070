/*
 * Sends the set-terminal-ID request. The constructor stores the configured password and the
 * caller's TID bytes in base fields, and ToByteArray writes the 06 1B tag before them.
 */
using QUALARA.Configuration.App;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTSetTIDCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x1B };

        public ZVTSetTIDCommand(byte[] tid)
        {
            password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
            // The array is stored by reference, so changing it before serialization changes what
            // is sent.
            this.tid = tid;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Set TID\n");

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
            dataFields.AddRange(Tag);

            dataFields.AddRange(base.ToByteArray());

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
