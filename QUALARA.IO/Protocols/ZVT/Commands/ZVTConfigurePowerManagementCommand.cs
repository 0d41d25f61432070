/*
 * Builds a power management configuration command, tag 08 03, whose payload is prepared once in
 * the constructor. Wake sources, idle loop interval and idle apps become three BER-TLV entries
 * nested inside one constructed EB entry, which is stored in tlvConatainer. ToByteArray later
 * joins the tag with the base serialization and runs AddZVTLength on the result, and GetTrace adds
 * a hex header before the base trace.
 */
using QUALARA.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTConfigurePowerManagementCommand : ZVTBaseCommand
    {
        #region private properties
        private static readonly byte[] Tag = { 0x08, 0x03 };
        #endregion

        #region public methods
        public ZVTConfigurePowerManagementCommand(byte[] password, byte idleLoopInterval, byte idleApps, byte[] wakeSources)
        {
            this.password = password;

            // A null wake source list becomes two zero bytes, so the 1F7C entry is always present
            // with a two-byte value.
            if (wakeSources == null)
            {
                wakeSources = new byte[2];
            }
            TLVTag tLVTag1 = new TLVTag(new byte[] { 0x1f, 0x7c }, wakeSources);
            TLVTag tLVTag2 = new TLVTag(new byte[] { 0x1f, 0x7d }, new byte[] { idleLoopInterval });
            TLVTag tLVTag3 = new TLVTag(new byte[] { 0x1f, 0x7e }, new byte[] { idleApps });

            List<byte> list = new List<byte>();
            // Inner entries keep the order 1F7C, 1F7D, 1F7E. The two single-byte settings are each
            // wrapped as one-byte values.
            list.AddRange(tLVTag1.ToBERTLV());
            list.AddRange(tLVTag2.ToBERTLV());
            list.AddRange(tLVTag3.ToBERTLV());
            TLVTag entry = new TLVTag(new byte[] { 0xeb }, list.ToArray());
            tlvConatainer = entry.ToBERTLV();
        }

        public override string GetTrace()
        {
            StringBuilder strBuild = new StringBuilder();
            if (GetTag().Equals(Tag))
            {
                // Prints the tag as plain hex without dashes, giving "0803".
                strBuild.Append(System.BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                strBuild.Append(" Configure Power Managemnt Configuration\n");
            }
            strBuild.Append(base.GetTrace());
            return strBuild.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            List<byte> commandData = new List<byte>();
            commandData.AddRange(GetTag());
            commandData.AddRange(base.ToByteArray());
            AddZVTLength(commandData);
            return commandData.ToArray();
        }
        #endregion
    }
}
