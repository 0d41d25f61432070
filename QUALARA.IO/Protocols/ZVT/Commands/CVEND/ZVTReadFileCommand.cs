/*
 * Builds the request to read a file from the terminal starting at a given byte offset. The
 * constructor encodes the parameters as BER-TLV into the base class's tlvConatainer. ToByteArray
 * puts tag 08 11 in front of the base command bytes and then applies AddZVTLength, and GetTrace
 * adds the command name to the base trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.ZVT.Commands.CVEND
{
    public class ZVTReadFileCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = new byte[] { 0x08, 0x11 };

        /// <summary>
        /// Names for file ID values; the constructor takes the raw byte instead.
        /// </summary>
        enum FileID
        {
            MerchantJournal = 0x01,
            Application = 0x02,
            ECRProtocol = 0x03,
            CommunicationModule = 0x04,
            PinPad = 0x05,
            Reconciliation = 0x06
        }

        public ZVTReadFileCommand(byte fileId, byte[] accessToken = null, UInt32 offset = 0)
        {
            List<byte> cmdData = new List<byte>();
            TLVTag fileIdTLV = new TLVTag(new byte[] { 0x1D }, new byte[] { fileId });

            // Offset in big-endian order: 4096 (0x1000) becomes 00 00 10 00.
            byte[] hexOffset = {
                (byte)((offset >> 24) & 0xFF),
                (byte)((offset >> 16) & 0xFF),
                (byte)((offset >> 8) & 0xFF),
                (byte)((offset >> 0) & 0xFF) };
            TLVTag offsetTLV = new TLVTag(new byte[] { 0x1E }, hexOffset);

            TLVList list = new TLVList();
            list.AddTag(fileIdTLV)
                .AddTag(offsetTLV);

            // File ID (tag 1D) and offset (tag 1E) are nested, in that order, inside a constructed
            // tag 2D.
            TLVTag container = new TLVTag(new byte[] { 0x2D }, list.ToBERTLV());

            cmdData.AddRange(container.ToBERTLV());

            // The access token, under tag 1F 75, follows the container only when it is non-null
            // and non-empty.
            if (accessToken != null && accessToken.Length > 0)
            {
                TLVTag accessTokenTLV = new TLVTag(new byte[] { 0x1F, 0x75 }, accessToken);
                cmdData.AddRange(accessTokenTLV.ToBERTLV());
            }

            this.tlvConatainer = cmdData.ToArray();
        }

        public override string GetTrace()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(Util.ConvertToHexString(GetTag()));
            strBuilder.Append(" Read File\n");
            strBuilder.Append(base.GetTrace());

            return strBuilder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            apdu.AddRange(Tag);
            apdu.AddRange(base.ToByteArray());
            AddZVTLength(apdu);

            return apdu.ToArray();
        }
    }
}
