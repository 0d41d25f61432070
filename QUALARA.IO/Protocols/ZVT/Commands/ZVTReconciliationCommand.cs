/*
 * Builds the reconciliation request. The password comes from the configuration, and a single TLV
 * tag 1F26 carries the requested reconciliation type. Base serialization emits the password and
 * the container after the 06 50 tag.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTReconciliationCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x50 };

        public ZVTReconciliationCommand(ReconciliationType recType)
        {
            password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;

            // The enum value is cast to one byte, so only its low eight bits reach the terminal.
            var cardInputTag = new TLVTag(new byte[] { 0x1F, 0x26 }, new byte[] { (byte)recType });

            tlvConatainer = cardInputTag.ToBERTLV();
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Reconciliation\n");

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
