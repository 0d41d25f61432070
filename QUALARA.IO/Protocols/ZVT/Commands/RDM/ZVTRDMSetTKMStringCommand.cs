/*
 * Builds a command that wraps raw TKM bytes in two nested tag-length-value layers and stores them
 * as the TLV container. Base serialization emits that container after the FE 5C tag. The container
 * is built once in the constructor, so ToByteArray only adds the tag and base fields.
 */
using QUALARA.Configuration;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands.RDM
{
    public class ZVTRDMSetTKMStringCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0xFE, 0x5C };

        private static readonly byte[] SetTKMCommand = { 0xf2, 0x6E}; // Tag F26E

        private ZVTRDMSetTKMStringCommand()
        {
        }

        public ZVTRDMSetTKMStringCommand(byte[] tkm)
        {
            // Outer layer: F2 6E, then a two-byte big-endian length of the inner layer, then the
            // inner layer. For a 3-byte TKM the inner part is 06 EA 00 03 plus the 3 bytes, 7 in
            // all, so the outer header is F2 6E 00 07.
            var tkmCommand = new List<byte>();
            tkmCommand.AddRange(SetTKMCommand);

            var tkmTag = new List<byte>();
            tkmTag.AddRange(new byte[] { 0x06, 0xEA }); // Tag 06EA
            tkmTag.AddRange(new [] { (byte)(tkm.Length >> 8), (byte)(tkm.Length & 0xff) }); // lenght of Bytes
            tkmTag.AddRange(tkm); // TKM content

            tkmCommand.AddRange(new[] { (byte)(tkmTag.Count >> 8), (byte)(tkmTag.Count & 0xff) }); // Bytes to follow
            tkmCommand.AddRange(tkmTag.ToArray()); // Tag 06EA content

            tlvConatainer = tkmCommand.ToArray();
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Set TKM String\n");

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
